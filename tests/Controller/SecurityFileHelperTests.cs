using System.IO;
using Controller.Helpers;
using Xunit;

namespace Tests.Controller
{
    public class SecurityFileHelperTests
    {
        [Fact]
        public void ProtectedSecurityFileReadsBackOnlyWithItsPassword()
        {
            string path = Path.Combine(Path.GetTempPath(), "ctl-sec-" + Path.GetRandomFileName() + ".dll");
            try
            {
                Assert.True(SecurityFileHelper.generateSecurityFile(path, "MSSQL", "127.0.0.1", "sa", "p@ss", "0001,0002", 1, "secret", out string err), err);
                Assert.Equal(1, SecurityFileHelper.getPasswordMode(path));

                Assert.False(SecurityFileHelper.readSecurityFile(path, "wrong", out _, out _, out _, out _, out _, out _, out string bad));
                Assert.Equal("Password is invalid.", bad);

                Assert.True(SecurityFileHelper.readSecurityFile(path, "secret", out string db, out string server, out string user,
                    out string pwd, out string codes, out int mode, out string error), error);
                Assert.Equal(new[] { "MSSQL", "127.0.0.1", "sa", "p@ss", "0001,0002" }, new[] { db, server, user, pwd, codes });
                Assert.Equal(1, mode);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void UnprotectedDataPathFileReadsWithASpaceAndKeepsTheCodePrefix()
        {
            string path = Path.Combine(Path.GetTempPath(), "ctl-dp-" + Path.GetRandomFileName() + ".dll");
            try
            {
                Assert.True(SecurityFileHelper.generateDataPathFile(path, @"D:\Data\", "0003", 0, "", out string err), err);
                Assert.Equal(0, SecurityFileHelper.getPasswordMode(path));
                Assert.True(SecurityFileHelper.readDataPathFile(path, " ", out string dataPath, out string code, out int mode, out string error), error);
                Assert.Equal(@"D:\Data\", dataPath);
                Assert.Equal("0003", code.Substring(2));
                // A data-path file is not a SQL security file.
                Assert.False(SecurityFileHelper.readSecurityFile(path, " ", out _, out _, out _, out _, out _, out _, out string kindError));
                Assert.Equal("Invalid Security File.", kindError);
            }
            finally
            {
                File.Delete(path);
            }
            Assert.Equal(-1, SecurityFileHelper.getPasswordMode(path));
        }
    }
}
