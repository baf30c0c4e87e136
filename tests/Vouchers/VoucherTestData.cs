using System;
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Registry;
using Controller.Services;
using Domain.Entities;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Vouchers
{
    /// <summary>
    /// What the voucher tests set up alike: a company on the test data layer whose repositories a test
    /// registers (Dispose puts back the registrations they replaced), and vouchers saved through
    /// InvoiceService as the voucher screens save them.
    /// </summary>
    public class VoucherTestData : IDisposable
    {
        protected readonly InMemoryMasterDbContext db = new InMemoryMasterDbContext();
        private readonly Dictionary<Type, Action> restore = new Dictionary<Type, Action>();

        /// <summary>Registers the repository for T; Dispose puts back the one T had before the test's first registration.</summary>
        protected void register<T>(T repository)
        {
            if (!restore.ContainsKey(typeof(T)))
            {
                T old = ServiceRegistry.IsRegistered<T>() ? ServiceRegistry.Resolve<T>() : default(T);
                restore[typeof(T)] = () => { if (old != null) ServiceRegistry.Register(old); };
            }
            ServiceRegistry.Register(repository);
        }

        public virtual void Dispose()
        {
            foreach (var putBack in restore.Values) putBack();
        }

        /// <summary>Saves the voucher (with vchCode, as the modified voucher of that code) and gives its code.</summary>
        public static long save(InvoiceDTO dto, long vchCode = 0)
        {
            string err = "";
            Assert.True(new InvoiceService().createInvoice(dto, ref err, vchCode > 0, vchCode > 0 ? 5 : 0, ref vchCode), err);
            return vchCode;
        }
    }

    public static class TestMasters
    {
        /// <summary>Adds a master row to the test data layer.</summary>
        public static void master(this InMemoryMasterDbContext db, int code, short type, string name, int parent = 0, short? option1 = null, short? option2 = null)
            => db.Master1Set.Add(new Master1Entity { Code = code, MasterType = type, Name = name, ParentGroupCode = parent, Option1 = option1, Option2 = option2 });
    }
}
