// A refused licence check closes the open company (MainWindow's hourly check, then the activation page) as the top
// bar's log-out runs it: not while an operation runs, and with vouchers on hold without the question whose No kept it open.
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Infrastructure.Database.DatabaseContext;
using Presentation.Services;
using Xunit;

namespace Tests.Infrastructure
{
    public partial class CompanyLifecycleTests
    {
        [Fact]
        public void RefusedLicence_ClosesTheCompanyWithVouchersOnHold_OnceTheRunningOperationHasEnded()
        {
            createAndOpen("Alpha Traders");
            GlobalVars.compCode = "0001";
            var holds = new HoldVoucherService();
            holds.Hold("Sales S-1", new object());
            IHoldVoucherService saved = ServiceRegistry.IsRegistered<IHoldVoucherService>() ? ServiceRegistry.Resolve<IHoldVoucherService>() : null;
            ServiceRegistry.Register<IHoldVoucherService>(holds);
            // The top bar's log-out (its class holds WPF types): the held-voucher step, then the company closed.
            bool logOut(bool licenceRefused)
            {
                if (!LicenceLock.heldVouchersLetClose(licenceRefused)) return false;
                service.closeCompany();
                GlobalVars.compCode = "";
                return true;
            }
            try
            {
                GlobalVars.exclusiveOperationInProgress = true;
                Assert.False(LicenceLock.closeCompany(logOut));
                Assert.Equal(("0001", true), (ContextFactory.compCode, LicenceLock.Pending));

                GlobalVars.exclusiveOperationInProgress = false;
                Assert.True(LicenceLock.closeCompany(logOut));
                Assert.Equal(("", null, false), (GlobalVars.compCode, ContextFactory.compCode, LicenceLock.Pending));
                Assert.True(holds.HasAnyHolds());
            }
            finally
            {
                GlobalVars.exclusiveOperationInProgress = false;
                ServiceRegistry.Register(saved);
            }
        }
    }
}
