using System;
using System.Collections.Generic;
using System.Globalization;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class BrokerMastService
    {
        /// <summary>
        /// Creates the broker of the DTO (its master record takes the DTO's members of the same names, and its details
        /// record the rest, see withDetails).
        /// </summary>
        public bool createBroker(BrokerMastDTO dto, ref string msg)
        {
            var record = new Master1Entity();
            copySameNamed(dto, record);
            return _repository.createBroker(withDetails(record, dto), ref msg);
        }

        /// <summary>
        /// The master record's JSON with the broker's details record as its Details member: the BrokerMastDTO members
        /// the master record has no columns for (its contact details: address lines, phone, mobile, WhatsApp, e-mail; its commission
        /// settings and accounts), which the repository keeps beside the master and gives back with it.
        /// </summary>
        private static string withDetails(Master1Entity record, BrokerMastDTO dto)
        {
            var details = new BrokerMastDTO
            {
                Address = new AddressDTO { Address1 = dto.Address?.Address1, Address2 = dto.Address?.Address2, Address3 = dto.Address?.Address3, Address4 = dto.Address?.Address4, TelNo = dto.Address?.TelNo, Mobile = dto.Address?.Mobile, WhatsAppNo = dto.Address?.WhatsAppNo, Email = dto.Address?.Email },
                BrokerageConfigured = dto.BrokerageConfigured, BrokerageMode = dto.BrokerageMode, Brokerage = dto.Brokerage, FreezeBrokerage = dto.FreezeBrokerage,
                SalesBrokerageDebitAccFrom = dto.SalesBrokerageDebitAccFrom, SalesBrokerageDebitAccName = dto.SalesBrokerageDebitAccName,
                PurcBrokerageDebitAccFrom = dto.PurcBrokerageDebitAccFrom, PurcBrokerageDebitAccName = dto.PurcBrokerageDebitAccName, BrokerCrAccName = dto.BrokerCrAccName
            };
            var json = Newtonsoft.Json.Linq.JObject.FromObject(record);
            json["Details"] = JsonConvert.SerializeObject(details, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore });
            return json.ToString(Formatting.None);
        }

        /// <summary>
        /// Writes the DTO's members (those the master record has under the same names) over the broker named
        /// oldName; false with msg when it is missing or the new name is taken.
        /// </summary>
        public bool modifyBroker(string oldName, BrokerMastDTO dto, ref string msg)
        {
            string json = _repository.getBrokerByName(oldName);
            var record = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Master1Entity>(json);
            if (record == null)
            {
                msg = "'" + oldName + "' not found.";
                return false;
            }
            List<string> names = copySameNamed(dto, record);
            return _repository.modifyBroker(withDetails(record, dto), string.Join(",", names), ref msg);
        }

        /// <summary>
        /// Copies the plain (text, number, flag, date) members of source into the members of target with the same
        /// names and returns their names.
        /// </summary>
        private static List<string> copySameNamed(object source, object target)
        {
            var copied = new List<string>();
            foreach (var p in target.GetType().GetProperties())
            {
                if (!p.CanWrite || p.GetIndexParameters().Length > 0 || p.Name == "Code" || p.Name == "MasterType") continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!(t.IsPrimitive || t == typeof(string) || t == typeof(DateTime))) continue;
                var src = source.GetType().GetProperty(p.Name);
                if (src == null || !src.CanRead || src.GetIndexParameters().Length > 0) continue;
                object v = src.GetValue(source);
                if (v == null) continue;
                Type st = Nullable.GetUnderlyingType(src.PropertyType) ?? src.PropertyType;
                if (!(st.IsPrimitive || st == typeof(string) || st == typeof(DateTime))) continue;
                p.SetValue(target, st == t ? v : Convert.ChangeType(v, t, CultureInfo.InvariantCulture));
                copied.Add(p.Name);
            }
            return copied;
        }
    }
}
