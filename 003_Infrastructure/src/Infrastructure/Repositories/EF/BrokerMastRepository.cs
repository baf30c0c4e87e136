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
            var broker = ShortMasterStore.Create(oDbcontext, brokerType, record?.Name, ref msg, m => ShortMasterStore.ApplyJson(m, items));
            if (broker != null) keepDetails(broker.Code, items);
            return broker != null;
        }

        /// <summary>
        /// Config.RecType of a broker's details record (Code = the broker code, Value = the JSON of a BrokerMastDTO
        /// with the members its master record has no columns for: the contact details), the Details member of the
        /// record JSON the service passes (BrokerMastService.withDetails); getBrokerByName gives it back with the master.
        /// </summary>
        public const short RECTYPE_BROKER_DETAILS = 195;

        private void keepDetails(int code, string recordJson)
        {
            string details = (string)Newtonsoft.Json.Linq.JObject.Parse(recordJson)["Details"];
            if (string.IsNullOrEmpty(details)) return;
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BROKER_DETAILS && c.Code == code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_BROKER_DETAILS, Code = code, Value = details });
            else row.Value = details;
            oDbcontext.SaveChanges();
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
            Help1Store.Keep(oDbcontext, broker);
            oDbcontext.SaveChanges();
            keepDetails(broker.Code, filldata);
            return true;
        }

        public bool createBroker(Master1Entity masterObj)
        {
            string msg = null;
            return masterObj != null && ShortMasterStore.Create(oDbcontext, brokerType, masterObj.Name, ref msg,
                m => ShortMasterStore.ApplyJson(m, Newtonsoft.Json.JsonConvert.SerializeObject(masterObj))) != null;
        }

        /// <summary>The broker's master record as JSON with the members of its details record (RECTYPE_BROKER_DETAILS); null when there is none.</summary>
        public string getBrokerByName(string strName)
        {
            var broker = ShortMasterStore.FindByName(oDbcontext, brokerType, strName);
            if (broker == null) return null;
            var json = Newtonsoft.Json.Linq.JObject.Parse(ShortMasterStore.ToJson(broker));
            string details = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_BROKER_DETAILS && c.Code == broker.Code)?.Value;
            if (!string.IsNullOrEmpty(details)) json.Merge(Newtonsoft.Json.Linq.JObject.Parse(details));
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
