using Vectormath.Aos;
using Xunit;

namespace Tests.Maths
{
    public class VectorTests
    {
        [Fact]
        public void NormalizedVectorHasUnitLengthAndKeepsDirection()
        {
            Vector2 v = Vector2.normalize(new Vector2(3f, 4f));
            Assert.Equal(1f, Vector2.length(v), 5);
            Assert.Equal(0.6f, v.mX, 5);
            Assert.Equal(0.8f, v.mY, 5);
            // Vector2.cross(v) is perpendicular to v, so its dot with v is zero.
            Assert.Equal(0f, Vector2.dot(Vector2.cross(v), v), 5);
        }
    }
}
