using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Sneak.Editor;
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
