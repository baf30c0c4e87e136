using System;
using System.Globalization;
using System.Xml.Linq;
using Controller.Constants;
using Controller.DTOs;
using Domain.Entities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    public partial class MCMastService
    {
        /// <summary>
        /// Creates the material centre of the DTO (master type dto.MasterType, else warehouses) from its XML
        /// record; false with errorMessage when the name is blank or already used. dto.Code gets the new code.
        /// </summary>
        public bool saveMCMaster(MCMastDTO dto, ref string errorMessage)
        {
            short type = dto.MasterType != 0 ? dto.MasterType : (short)MastType.Warehouses;
            string code = null;
            if (!Repo.createMCMaster(type, toXml(dto), ref code))
            {
                errorMessage = string.IsNullOrWhiteSpace(dto.Name) ? "Name cannot be blank." : "'" + dto.Name.Trim() + "' already exists.";
                return false;
            }
            int c;
            if (int.TryParse(code, out c)) dto.Code = c;
            return true;
        }

        /// <summary>
        /// Replaces the material centre named oldName with the DTO's values; false with errorMessage when it is
        /// missing or another centre has the new name.
        /// </summary>
        public bool modifyMCMaster(short masterType, string oldName, MCMastDTO dto, ref string errorMessage)
        {
            string json = Repo.getMCMasterByName(masterType, oldName);
            var existing = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Master1Entity>(json);
            if (existing == null)
            {
                errorMessage = "'" + oldName + "' not found.";
                return false;
            }
            string code = existing.Code.ToString(CultureInfo.InvariantCulture);
            if (!Repo.modifyMCMaster(masterType, code, toXml(dto), ref code))
            {
                errorMessage = "'" + (dto.Name ?? "").Trim() + "' already exists.";
                return false;
            }
            dto.Code = existing.Code;
            return true;
        }

        /// <summary>The members of the screen no Master1 column holds: kept with the address record (Config 261), read back by mcMasterDto.</summary>
        private static readonly string[] keptWithAddress = { nameof(MCMastDTO.StockBelongsToYou), nameof(MCMastDTO.StockAccount), nameof(MCMastDTO.SalesAccount),
            nameof(MCMastDTO.PurchaseAccount), nameof(MCMastDTO.AccInSTkTfr), nameof(MCMastDTO.AccNameAffectedBYMC), nameof(MCMastDTO.MasterSeriesGroup) };

        /// <summary>
        /// The XML record the repository reads: one child element per plain (text, number, flag, date) member
        /// of the DTO, named as the member, the group as ParentGroupCode (its code), and the address as an
        /// Address element holding its JSON with the members of keptWithAddress.
        /// </summary>
        private static string toXml(MCMastDTO dto)
        {
            var root = new XElement("Master");
            foreach (var p in typeof(MCMastDTO).GetProperties())
            {
                if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!(t.IsPrimitive || t == typeof(string) || t == typeof(DateTime))) continue;
                object v = p.GetValue(dto);
                if (v == null) continue;
                root.Add(new XElement(p.Name, Convert.ToString(v, CultureInfo.InvariantCulture)));
            }
            if (!string.IsNullOrWhiteSpace(dto.ParentGroup))
                root.Add(new XElement("ParentGroupCode", Helpers.MasterHelper.masterName2CodeIfExist(dto.ParentGroup, MasterConstants.MCGRP_MAST)));
            var address = dto.Address == null ? new JObject() : JObject.FromObject(dto.Address);
            foreach (string name in keptWithAddress) address[name] = new JValue(typeof(MCMastDTO).GetProperty(name).GetValue(dto));
            root.Add(new XElement("Address", address.ToString(Formatting.None)));
            return root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
