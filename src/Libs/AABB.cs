/*
 * An axis-aligned box stored as two corner vectors, Min at the left/top and Max at the
 * right/bottom, with Top read from Min.Y and Bottom from Max.Y. Constructors build it from a
 * position and size, from four floats, or from an integer Rectangle, and every edge and size
 * accessor is derived from the two corners. Contains tests are inclusive of the edges, while
 * Intersects tests are strict, so a point or box that only touches an edge does not count.
 * Operators convert back to an integer Rectangle, translate, and scale.
 */
using Microsoft.Xna.Framework;

namespace Sneak
{
    public struct AABB
    {
        public Vector2 Min;
        public Vector2 Max;

        public float Left { get { return Min.X; } }
        public float Right { get { return Max.X; } }
        public float Top { get { return Min.Y; } }
        public float Bottom { get { return Max.Y; } }

        public float Width { get { return Max.X - Min.X; } }
        public float Height { get { return Max.Y - Min.Y; } }
        public Vector2 Size { get { return new Vector2(Max.X - Min.X, Max.Y - Min.Y); } }

        public float X { get { return Min.X; } }
        public float Y { get { return Min.Y; } }

        public AABB(Vector2 pos, Vector2 size)
        {
            Min = pos;
            Max = pos + size;
        }
        public AABB(float x, float y, float W, float H)
        {
            Min = new Vector2(x, y);
            Max = new Vector2(x + W, y + H);
        }
        public AABB(Rectangle rect)
        {
            Min = new Vector2(rect.X, rect.Y);
            Max = new Vector2(rect.X + rect.Width, rect.Y + rect.Height);
        }

        /// <summary>
        /// Edges count as inside: for box (0,0,10,10), point (10,5) gives true here but false from
        /// Intersects.
        /// </summary>
        public bool Contains(Vector2 point)
        {
            if (point.X < this.Left) return false;
            else if (point.X > this.Right) return false;
            else if (point.Y < this.Top) return false;
            else if (point.Y > this.Bottom) return false;
            else return true;
        }
        public bool Contains(AABB rectangle)
        {
            if (rectangle.Left < this.Left) return false;
            else if (rectangle.Right > this.Right) return false;
            else if (rectangle.Top < this.Top) return false;
            else if (rectangle.Bottom > this.Bottom) return false;
            else return true;
        }
        public bool Contains(Rectangle rectangle)
        {
            if (rectangle.Left < this.Left) return false;
            else if (rectangle.Right > this.Right) return false;
            else if (rectangle.Top < this.Top) return false;
            else if (rectangle.Bottom > this.Bottom) return false;
            else return true;
        }

        /// <summary>
        /// Strict comparisons exclude the border, so only points strictly inside return true.
        /// </summary>
        public bool Intersects(Vector2 point)
        {
            if (point.X <= this.Left) return false;
            else if (point.X >= this.Right) return false;
            else if (point.Y <= this.Top) return false;
            else if (point.Y >= this.Bottom) return false;
            else return true;
        }
        /// <summary>
        /// Touching boxes do not intersect: for A (0,0,10,10) and B (10,0,5,5), B.Left 10 &gt;=
        /// A.Right 10 returns false.
        /// </summary>
        public bool Intersects(AABB rectangle)
        {
            if (rectangle.Right <= this.Left) return false;
            else if (rectangle.Left >= this.Right) return false;
            else if (rectangle.Bottom <= this.Top) return false;
            else if (rectangle.Top >= this.Bottom) return false;
            else return true;
        }
        public bool Intersects(Rectangle rectangle)
        {
            if (rectangle.Right <= this.Left) return false;
            else if (rectangle.Left >= this.Right) return false;
            else if (rectangle.Bottom <= this.Top) return false;
            else if (rectangle.Top >= this.Bottom) return false;
            else return true;
        }

        /// <summary>
        /// Each float is cast to int, truncating toward zero, so Min.X 1.7 becomes 1 and a width of
        /// 2.6 becomes 2; the rectangle can lose under a pixel of position and size.
        /// </summary>
        public static implicit operator Rectangle(AABB value)
        {
            return new Rectangle((int)value.Min.X, (int)value.Min.Y, (int)(value.Max.X - value.Min.X), (int)(value.Max.Y - value.Min.Y));
        }

        /// <summary>
        /// Built with an object initializer rather than a constructor, so both corners move by the
        /// same offset and the size is unchanged.
        /// </summary>
        public static AABB operator +(AABB value, Vector2 moveOffset)
        {
            return new AABB
            {
                Min = value.Min + moveOffset,
                Max = value.Max + moveOffset
            };
        }

        /// <summary>
        /// Size is multiplied by amount and Min shifts back by half the new size; with box
        /// (0,0,10,10) and amount 2, the width becomes 20, Min becomes (-10,-10) and Max becomes
        /// (10,10).
        /// </summary>
        public static AABB operator *(AABB value, float amount)
        {
            return new AABB(value.Min.X - ((value.Width * amount) / 2), value.Min.Y - ((value.Height * amount) / 2), value.Width * amount, value.Height * amount);
        }
    }
}
