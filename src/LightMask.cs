/*
 * Declares the light kinds that Light.CalcLight switches on, plus an empty abstract base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sneak
{
    enum LightType
    {
        None,
        Player,
        Omni,
        Cone
    }

    abstract class LightMask
    {
        protected LightMask()
        { }

    }
}
