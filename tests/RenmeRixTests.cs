using RenmeRix;
using Xunit;

namespace Tests
{
    public class RenmeRixTests
    {
        [Fact]
        public void Maths_TellsNumbersFromText()
        {
            Assert.True(Maths.IsNumeric("12.5"));
            Assert.True(Maths.IsInt(" 7 "));
            Assert.False(Maths.IsInt("  "));
            Assert.False(Maths.IsNumeric("abc"));
        }
    }
}
