using System;
using System.IO;
using System.Threading.Tasks;
using Heimdall.Licensing;
using Xunit;

namespace Tests.Heimdall
{
    public class LicensingTests : IDisposable
    {
        private readonly string _appPath = Path.Combine(Path.GetTempPath(), "heimdall-tests-" + Guid.NewGuid().ToString("N"));

        public LicensingTests()
        {
            Directory.CreateDirectory(_appPath);
        }

        public void Dispose()
        {
            Directory.Delete(_appPath, true);
        }

        [Fact]
        public async Task LicenceCheckAgainstRefusingServerEndsRefused()
        {
            using (var server = new RefusingLicenseServer())
            {
                var api = new LicenseApiClient(RefusingLicenseServer.ClientTo(server.Port));

                KeyCheckResult check = await api.CheckKeyAsync("KEY-1234", new DateTime(2026, 3, 5));
                Assert.False(check.Ok);
                Assert.False(check.IsNetworkError);
                Assert.Equal(RefusingLicenseServer.RefusalMessage, check.ErrorMessage);

                var context = new LicenseContext();
                var store = new CompInfoLicenseStore(CompInfoBackend.Access, "unused: a refusal never reaches the store");
                ActivationResult result = await new LicenseValidationService(context, api, _appPath, store)
                    .ActivateAsync("KEY-1234", "a@b.com", "9876543210", "", "Co", "Addr", "560001", "KA", "Blr", "India", "", new DateTime(2026, 3, 5));

                Assert.False(result.Success);
                Assert.Equal(RefusingLicenseServer.RefusalMessage, result.ErrorMessage);
                Assert.Null(context.Cache);
                Assert.False(File.Exists(Path.Combine(_appPath, "Heimdall.lic")));
                // Reads go to the read host's path and writes to the write host's path.
                Assert.Contains("/subscription/magic/checkKey", server.Paths);
                Assert.Contains("/subscription/magic/activate", server.Paths);
            }
        }

        [Fact]
        public async Task UnreachableServerIsANetworkErrorAndNoLicenceFileStopsRevalidation()
        {
            var api = new LicenseApiClient(RefusingLicenseServer.ClientTo(RefusingLicenseServer.FreePort()));

            ApiResponse date = await api.GetServerDateAsync();
            Assert.True(date.IsNetworkError);
            Assert.False(date.Success);

            var context = new LicenseContext();
            ManualRevalidateResult revalidated = await new LicenseValidationService(context, api, _appPath,
                new CompInfoLicenseStore(CompInfoBackend.Access, "unused")).ManualRevalidateAsync();
            Assert.Equal(ManualRevalidateResult.InvalidLicenseFile, revalidated);
            Assert.NotNull(context.StateReason);

            CompanyClaimResult claim = await new CompanyClaimService(_appPath, api, CompInfoBackend.Access, "unused")
                .EnsureCompanyRegisteredAsync(Guid.NewGuid().ToString(), "Co", "");
            Assert.False(claim.Allowed);
        }

        [Fact]
        public void MachineIdentifierIsStableAcrossCalls()
        {
            var first = new MachineIdentifierService();
            string id = first.GetMachineIDNew();
            Assert.False(string.IsNullOrWhiteSpace(id));
            Assert.Equal(id, new MachineIdentifierService().GetMachineIDNew());
            Assert.Equal(first.GetIPInfoForSoftlock(), first.GetIPInfoForSoftlock());
            Assert.NotNull(first.GetHDSerialNoNew());
        }

        [Fact]
        public void ActivationInputRulesAndMasks()
        {
            Assert.True(ActivationInputValidator.IsValidMobile("9876543210"));
            Assert.False(ActivationInputValidator.IsValidMobile("98765 4321"));
            Assert.False(ActivationInputValidator.IsValidEmail("john@mail"));
            Assert.Equal("******3210", ActivationInputValidator.MaskMobile("9876543210"));
            Assert.Equal("jo******@mail.com", ActivationInputValidator.MaskEmail("john.doe@mail.com"));
            Assert.Equal("jo***@mail.com", ActivationInputValidator.MaskEmailCompact("john.doe@mail.com"));
            Assert.Null(ActivationInputValidator.MaskEmailCompact(null));
        }
    }
}
