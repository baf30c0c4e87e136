using Domain.DTOs.Validation;
using Xunit;

namespace Tests.Domain
{
    public class PasswordHelperTests
    {
        [Theory]
        [InlineData("Abcdefghijk1", true)]
        [InlineData("abcdefghijk1", false)]
        [InlineData("ABCDEFGHIJK1", false)]
        [InlineData("Abcdefghijkl", false)]
        [InlineData("Abcdefghij1", false)]
        [InlineData("   ", false)]
        [InlineData(null, false)]
        public void PasswordNeedsUpperLowerDigitAndTwelveChars(string password, bool valid)
        {
            Assert.Equal(valid, PasswordHelper.IsPasswordValid(password));
        }

        [Fact]
        public void PasswordsCompareOrdinallyAndNullNeverMatches()
        {
            Assert.True(PasswordHelper.ArePasswordsEqual("Abc", "Abc"));
            Assert.False(PasswordHelper.ArePasswordsEqual("Abc", "abc"));
            Assert.False(PasswordHelper.ArePasswordsEqual(null, null));
        }
    }
}
