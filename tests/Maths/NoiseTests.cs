using general.math;
using Xunit;

namespace Tests.Maths
{
    public class NoiseTests
    {
        [Fact]
        public void PerlinNoiseIsZeroAtWholeNumbersAndFollowsTheGradientsBetween()
        {
            Assert.Equal(0f, PerlinNoise.Noise1(3f), 5);
            Assert.Equal(0f, PerlinNoise.Noise1(-2f), 5);
            // gradients -1 at 0 and +1 at 1 (permutation 151, 160): halfway both give -0.5, doubled
            Assert.Equal(-1f, PerlinNoise.Noise1(0.5f), 5);
            // at 0.25 the fade is 0.103515625: 2 * (-0.25 + 0.103515625 * (-0.75 + 0.25))
            Assert.Equal(-0.603515625f, PerlinNoise.Noise1(0.25f), 5);
        }
    }
}
