using Xunit;

namespace DRALAVIK.Tests.Core
{
    public class SmokeTest
    {
        [Fact]
        public void Runs() => Assert.True(true);
    }
}
