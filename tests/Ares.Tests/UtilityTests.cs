using System;
using FixedPointy;
using LansaLix;
using Xunit;

namespace Ares.Tests
{
    public class UtilityTests
    {
        [Theory]
        [InlineData("kitten", "sitting", 3)]
        [InlineData(null, "abc", 3)]
        [InlineData("abc", "", 3)]
        public void LevenshteinDistanceCountsEdits(string a, string b, int expected)
        {
            Assert.Equal(expected, StringMetric.LevenshteinDistance(a, b));
            Assert.Equal(expected, StringMetric.LevenshteinDistance(b, a));
        }

        private class Shape { }
        private class Circle : Shape { }
        private class Square : Shape { }

        [Fact]
        public void AFactoryCreatesAFreshInstanceOfTheTypeRegisteredLast()
        {
            var factory = new ObjectFactory<string, Shape>();
            factory.Register<Circle>("round");
            factory.Register<Square>("round");

            var first = factory.Create("round");
            Assert.IsType<Square>(first);
            Assert.NotSame(first, factory.Create("round"));
            Assert.Null(factory.Create("pointy"));
            Assert.Equal("round", factory.FindKeyByHashCode("round".GetHashCode()));
            Assert.Equal(1, factory.count);
        }

        [Fact]
        public void NextFixStaysInTheUnitInterval()
        {
            var rng = new Random(1234);
            for (int i = 0; i < 1000; i++)
            {
                Fix value = rng.NextFix();
                Assert.True(value >= Fix.Zero && value < Fix.One, value.ToString());
            }
        }

        [Fact]
        public void OnlyTheDefaultAndNonDeterministicIdsAreNotAdvanceNodes()
        {
            Assert.False(default(RngId).IsAdvanceNode());
            Assert.False(RngId.NonDeterministic.IsAdvanceNode());
            Assert.True(RngId.Master.IsAdvanceNode());
            Assert.False(RngId.NonDeterministic.IsDeterministic());
            Assert.True(RngId.Master.IsReserved());
        }
    }
}
