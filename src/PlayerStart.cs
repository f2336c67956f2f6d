/*
 * Adds nothing to Actor beyond passing the level and -1 to its constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Sneak
{
    class PlayerStart : Actor
    {
        public PlayerStart(Level level)
            : base(level, -1)
        {
        }
    }
}
