// The get-licence-file screen's last step (LicenseValidationService.RetrieveLicenseFileAsync) against the licence
// server's stand-in: the refusal comes back with the server's reason and no licence file or cache is made.
using System;
using System.IO;
using System.Threading.Tasks;
using Heimdall.Licensing;
using Xunit;

namespace Tests.Heimdall
{
    public class LicenceFileTests
    {
        [Fact]
        public async Task RetrievingALicenceFileTheServerRefusesWritesNothing()
        {
            string appPath = Path.Combine(Path.GetTempPath(), "heimdall-file-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(appPath);
            try
            {
                using (var server = new RefusingLicenseServer())
                {
                    var context = new LicenseContext();
                    var service = new LicenseValidationService(context, new LicenseApiClient(RefusingLicenseServer.ClientTo(server.Port)), appPath,
                        new CompInfoLicenseStore(CompInfoBackend.Access, "unused: a refusal never reaches the store"));

                    Assert.Equal(ManualRevalidateResult.ServerRefused, await service.RetrieveLicenseFileAsync("SN-0001"));
                    Assert.Equal(RefusingLicenseServer.RefusalMessage, context.StateReason);
                    Assert.Null(context.Cache);
                    Assert.False(File.Exists(Path.Combine(appPath, "Heimdall.lic")));
                    Assert.Equal(ManualRevalidateResult.InvalidLicenseFile, await service.RetrieveLicenseFileAsync(" "));
                }
            }
            finally
            {
                Directory.Delete(appPath, true);
            }
        }
    }
}
