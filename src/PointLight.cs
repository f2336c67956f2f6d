/*
 * An actor created with -1 for the base constructor, whose LightType is set to Omni when it is
 * built.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
namespace Sneak
{
    class PointLight : Actor
    {
        public PointLight(Level level, int type)
            : base(level, -1)
        {
            LightType = LightType.Omni;
        }
    }
}
