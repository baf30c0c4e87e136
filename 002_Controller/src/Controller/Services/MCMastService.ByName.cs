using System;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class MCMastService
    {
        /// <summary>
        /// The material centre of the name as a DTO (null when there is none): its master record's members of the
        /// same names as the DTO's plain members (the record saveMCMaster writes), its address with the members
        /// kept beside it (keptWithAddress), its parent group's name and whether it is deactivated.
        /// </summary>
        private static MCMastDTO mcMasterDto(string json)
        {
            var m = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<Master1Entity>(json);
            if (m == null) return null;
            var dto = new MCMastDTO();
            foreach (var p in typeof(MCMastDTO).GetProperties())
            {
                if (!p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!(t.IsPrimitive || t == typeof(string) || t == typeof(DateTime))) continue;
                var src = typeof(Master1Entity).GetProperty(p.Name);
                object v = src == null || !src.CanRead ? null : src.GetValue(m);
                if (v == null) continue;
                Type st = Nullable.GetUnderlyingType(src.PropertyType) ?? src.PropertyType;
                p.SetValue(dto, st == t ? v : Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture));
            }
            var address = Newtonsoft.Json.Linq.JObject.Parse(json)["Address"];
            dto.Address = address?.ToObject<AddressDTO>();
            foreach (string name in keptWithAddress)
            {
                var p = typeof(MCMastDTO).GetProperty(name);
                var v = address?[name];
                if (v != null && v.Type != Newtonsoft.Json.Linq.JTokenType.Null) p.SetValue(dto, v.ToObject(p.PropertyType));
            }
            if (m.ParentGroupCode.HasValue && m.ParentGroupCode.Value > 0)
                dto.ParentGroup = MasterHelper.masterCode2NameIfExist(m.ParentGroupCode.Value);
            dto.MasterDeactive = m.RecordStatus == Controller.Constants.MasterConstants.DEACTIVATE_MASTER;
            return dto;
        }
    }
}
