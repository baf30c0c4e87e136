using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Controller
{
    [Collection("Controller.ServiceRegistry")]
    public class AccountLookupTests
    {
        private static InMemoryMasterDbContext accounts()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 117, MasterType = 1, Name = "Sundry Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 40, MasterType = 2, Name = "Ravi Traders", Alias = "RAVI", ParentGroupCode = 117 });
            return db;
        }

        /// <summary>The voucher and master screens find an account by name (and by code) with its parent group named.</summary>
        [Fact]
        public void GetAccountByName_ReadsTheMasterRowWithItsGroup()
        {
            var db = accounts();
            ServiceRegistry.Register<IMastListingRepository>(new MastListingRepository(db));
            var svc = new AccountService(new AccountRepository(db));

            var acc = svc.getAccountByName(" Ravi Traders ");
            Assert.Equal(40, acc.Code);
            Assert.Equal("RAVI", acc.Alias);
            Assert.Equal(117, acc.tmpParentGrpCode);
            Assert.Equal("Sundry Debtors", acc.ParentGroup);
            Assert.Null(svc.getAccountByName("Nobody"));
            Assert.Null(svc.getAccountByName(""));

            Assert.Equal("Ravi Traders", MasterHelper.getAccountDTO(40).Name);
            Assert.Null(MasterHelper.getAccountDTO(0));
        }

        /// <summary>An invoice repository that only knows one RCM liability voucher on one date.</summary>
        private sealed class RcmRepo : RealProxy
        {
            public RcmRepo() : base(typeof(IInvoiceRepository)) { }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                if (call.MethodName != "checkIfRCMLiabilityVchExistOnGivenDate")
                    throw new NotSupportedException(call.MethodName);
                bool found = (DateTime)call.Args[0] == new DateTime(2024, 4, 30);
                var args = new object[] { call.Args[0], found ? "RCM/7" : null, found ? 16 : 0 };
                return new ReturnMessage(found, args, 3, call.LogicalCallContext, call);
            }
        }

        /// <summary>The RCM check hands the found voucher back through the ref arguments and leaves them alone when none.</summary>
        [Fact]
        public void RcmLiabilityCheck_FillsRefArgumentsOnlyWhenFound()
        {
            var svc = new InvoiceService((IInvoiceRepository)new RcmRepo().GetTransparentProxy());
            string no = "";
            int type = 0;
            Assert.False(svc.checkIfRCMLiabilityVchExistOnGivenDate(new DateTime(2024, 4, 1), ref no, ref type));
            Assert.Equal("", no);
            Assert.True(svc.checkIfRCMLiabilityVchExistOnGivenDate(new DateTime(2024, 4, 30), ref no, ref type));
            Assert.Equal("RCM/7", no);
            Assert.Equal(16, type);
        }
    }
}
