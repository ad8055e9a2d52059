/*
 * Checks that RandomGenerator is deterministic per seed: two generators with the same seed give
 * the same 20 values, most of those values are distinct, and another seed gives a different
 * sequence.
 */
using System.Linq;
using GalsaNia.BW.Game.Core.Utils;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    public class RandomGeneratorTests
    {
        [Fact]
        public void TheSameSeedRepeatsTheSequence()
        {
            var first = new RandomGenerator(1234);
            var second = new RandomGenerator(1234);
            var a = Enumerable.Range(0, 20).Select(_ => first.Next()).ToArray();
            var b = Enumerable.Range(0, 20).Select(_ => second.Next()).ToArray();

            Assert.Equal(a, b);
            Assert.True(a.Distinct().Count() > 15);
            var other = new RandomGenerator(4321);
            Assert.NotEqual(a, Enumerable.Range(0, 20).Select(_ => other.Next()).ToArray());
        }
    }
}
