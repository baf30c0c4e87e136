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
            string newName = ShortMasterStore.NameAfterApply(broker, filldata, fieldnames);
            bool clash = ShortMasterStore.NameUsedByOther(oDbcontext, brokerType, newName, broker.Code);
            if (string.IsNullOrWhiteSpace(newName) || clash)
            {
                msg = string.IsNullOrWhiteSpace(newName) ? "Name cannot be blank." : "'" + newName + "' already exists.";
                return false;
            }
            ShortMasterStore.ApplyJson(broker, filldata, fieldnames);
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
