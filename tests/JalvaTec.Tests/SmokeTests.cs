using JalvaTec.Core.Logs;
using Xunit;

namespace JalvaTec.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void LibraryLoads() => Assert.Equal(4, (int)LogLevel.Critical);
    }
}
