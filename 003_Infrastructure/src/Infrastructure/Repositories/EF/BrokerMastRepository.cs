using System;
using System.Linq;
using Controller.Interfaces;
using Domain.Entities;
using Domain.ViewModels;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using Domain.Constants;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Constants;
using Domain.Enums;

using Infrastructure.Repositories.EF.Helpers;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// Holds untyped working objects for the current transaction and local master, shared by every
    /// method of the instance.
    /// </summary>
    public class BrokerMastRepository : IBrokerMastRepository
    {
        private object oTrans = null;
        private object oLocalClsMast = null;

        private readonly IMasterDbContext oDbcontext;

        public BrokerMastRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static short brokerType => Controller.Constants.MasterConstants.BROKER_MAST;

        /// <summary>
        /// items is the JSON of the new broker's Master1Entity record.
        /// </summary>
        public bool createBroker(string items, ref string msg)
        {
            Master1Entity record = string.IsNullOrWhiteSpace(items) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(items);
            return ShortMasterStore.Create(oDbcontext, brokerType, record?.Name, ref msg, m => ShortMasterStore.ApplyJson(m, items)) != null;
        }

        /// <summary>
        /// filldata is the JSON of the broker's record (found by its Code, else by Name);
        /// fieldnames names the columns to take from it.
        /// </summary>
        public bool modifyBroker(string filldata, string fieldnames, ref string msg)
        {
            if (string.IsNullOrWhiteSpace(filldata))
            {
                msg = "No broker data.";
                return false;
            }
            var record = Newtonsoft.Json.JsonConvert.DeserializeObject<Master1Entity>(filldata);
            var broker = ShortMasterStore.FindByCode(oDbcontext, brokerType, record.Code) ?? ShortMasterStore.FindByName(oDbcontext, brokerType, record.Name);
            if (broker == null)
            {
                msg = "Broker not found.";
                return false;
            }
            var beforeName = broker.Name;
            ShortMasterStore.ApplyJson(broker, filldata, fieldnames);
            var clash = ShortMasterStore.FindByName(oDbcontext, brokerType, broker.Name);
            if (string.IsNullOrWhiteSpace(broker.Name) || (clash != null && clash.Code != broker.Code))
            {
                msg = string.IsNullOrWhiteSpace(broker.Name) ? "Name cannot be blank." : "'" + broker.Name + "' already exists.";
                broker.Name = beforeName;
                return false;
            }
            broker.ModifiedOn = DateTime.Now;
            oDbcontext.SaveChanges();
            return true;
        }

        public bool createBroker(Master1Entity masterObj)
        {
            string msg = null;
            return masterObj != null && ShortMasterStore.Create(oDbcontext, brokerType, masterObj.Name, ref msg,
                m => ShortMasterStore.ApplyJson(m, Newtonsoft.Json.JsonConvert.SerializeObject(masterObj))) != null;
        }

        public string getBrokerByName(string strName) => ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, brokerType, strName));
    }
}
