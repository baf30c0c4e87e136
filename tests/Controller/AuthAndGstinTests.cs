using Controller.Authorization.AuthServices;
using Controller.Helpers;
using Xunit;

namespace Tests.Controller
{
    public class AuthAndGstinTests
    {
        [Fact]
        public void PasswordHashesVerifyOnlyTheirOwnPasswordAndAreSalted()
        {
            var service = new PasswordService();
            string hash = service.hashPassword("SECRET1");
            Assert.True(service.verifyPassword("SECRET1", hash));
            Assert.False(service.verifyPassword("SECRET2", hash));
            Assert.NotEqual(hash, service.hashPassword("SECRET1"));
            Assert.False(service.verifyPassword("SECRET1", "SECRET1"));
        }

        [Theory]
        [InlineData("27AAPFU0939F1ZV", true)]
        [InlineData("29aagcb7383j1z4", true)]
        [InlineData("27AAPFU0939F1ZW", false)]
        [InlineData("27AAPFU0939F1Z", false)]
        [InlineData("27AAPFU0939F1-V", false)]
        public void GstinCheckCharacterIsVerified(string gstin, bool valid)
        {
            string msg = null;
            Assert.Equal(valid, MasterHelper.GSTINValidation4CheckSum(gstin, ref msg));
            Assert.Equal(valid, string.IsNullOrEmpty(msg));
        }
    }
}
