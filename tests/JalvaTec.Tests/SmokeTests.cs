using JalvaTec.Core.Globalization;
using Xunit;

namespace JalvaTec.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void ReadsNeutralString() => Assert.Equal("Carregando...", ResourceHelper.GetString("GPVLoading"));
    }
}
