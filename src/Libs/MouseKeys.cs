/*
 * Lists the three mouse buttons and the two scroll directions as one enum.
 */
using Microsoft.Xna.Framework;

namespace Sneak
{
    public enum MouseKeys
    {
        Left, Right, Middle, ScrollUp, ScrollDown
    }
}
