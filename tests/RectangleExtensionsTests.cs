/*
 * Checks that GetIntersectionDepth gives a signed overlap vector, seen from the caller's side, and
 * zero when rectangles only share an edge.
 */
using Microsoft.Xna.Framework;
using Xunit;

namespace TwinBee.Tests
{
    public class RectangleExtensionsTests
    {
        [Fact]
        public void IntersectionDepthIsSignedAndZeroForRectanglesThatOnlyTouch()
        {
            Rectangle a = new Rectangle(0, 0, 10, 10), b = new Rectangle(8, 7, 10, 10);
            // Overlap spans x 8..10 and y 7..10, giving 2 by 3; a lies up-left of b, so both
            // components come out negative.
            Assert.Equal(new Vector2(-2, -3), a.GetIntersectionDepth(b));
            Assert.Equal(new Vector2(2, 3), b.GetIntersectionDepth(a));
            Assert.Equal(Vector2.Zero, a.GetIntersectionDepth(new Rectangle(10, 0, 10, 10)));
        }
    }
}
