/*
 * Tests the box type against itself, MonoGame rectangles and points. It covers overlap,
 * containment, moving by a vector, scaling, and conversion to a Rectangle, all measured against
 * one shared box from 0,0 that is 10 wide and 10 high.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace Sneak.Tests
{
    public class AABBTests
    {
        static readonly AABB box = new AABB(0, 0, 10, 10);

        [Fact]
        public void BoxesIntersectWhenTheyOverlapAndContainWhatIsInside()
        {
            Assert.True(box.Intersects(new AABB(5, 5, 10, 10)));
            // A box starting at x 10 only touches the far edge at 10 and does not count as
            // intersecting, so edges that merely touch do not overlap.
            Assert.False(box.Intersects(new AABB(10, 0, 10, 10)));
            Assert.False(box.Intersects(new AABB(-10, 0, 10, 10)));
            Assert.True(box.Intersects(new Rectangle(9, 9, 2, 2)));
            Assert.False(box.Intersects(new Rectangle(0, 10, 10, 10)));
            Assert.True(box.Intersects(new Vector2(5, 5)));
            Assert.False(box.Intersects(new Vector2(10, 5)));

            // Contains counts the far corner 10,10 as inside, while Intersects rejects the point
            // 10,5 on that same edge.
            Assert.True(box.Contains(new Vector2(10, 10)));
            Assert.False(box.Contains(new Vector2(10.5f, 5)));
            Assert.True(box.Contains(new AABB(2, 2, 8, 8)));
            // Starting at 2 with width 9, this box reaches 11 and so pokes out past 10.
            Assert.False(box.Contains(new AABB(2, 2, 9, 8)));
            Assert.True(box.Contains(new Rectangle(0, 0, 10, 10)));
            Assert.False(box.Contains(new Rectangle(-1, 0, 10, 10)));
        }

        [Fact]
        public void BoxesMoveScaleAndBecomeRectangles()
        {
            Assert.Equal(new AABB(3, 4, 10, 10), box + new Vector2(3, 4));
            Assert.Equal(new Vector2(20, 20), (box * 2).Size);
            // The fractional position 1.5,2.5 becomes 1,2 in the Rectangle, and the size carries
            // over as 3,4.
            Assert.Equal(new Rectangle(1, 2, 3, 4), (Rectangle)new AABB(1.5f, 2.5f, 3, 4));
        }
    }
}
