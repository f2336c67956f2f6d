/*
 * A textured rectangle drawn through a SpriteBatch. Destination holds both place and size,
 * Position reads and writes only its top-left corner, and Crop, when set, selects the source
 * region of the texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Sneak
{
    class Sprite
    {
        public Texture2D Texture { get; private set; }
        public Vector2 Position
        {
            get { return new Vector2(Destination.X, Destination.Y); }
            // Fractional coordinates are truncated to int, and the current width and height are
            // kept.
            set { Destination = new Rectangle((int)value.X, (int)value.Y, Destination.Width, Destination.Height); }
        }
        public Rectangle Destination { get; set; }
        public Rectangle? Crop { get; set; }
        public Color Color { get; set; }

        public Sprite(Texture2D texture, int sizePixelsX, int sizePixelsY)
        {
            Color = Color.White;
            Texture = texture;
            Destination = new Rectangle(0,0, sizePixelsX, sizePixelsY);
        }

        public virtual void Draw(SpriteBatch sb)
        {
            // A null Crop draws the whole texture stretched to fill Destination, tinted by Color.
            sb.Draw(Texture, Destination, Crop, Color);
        }
    }
}
