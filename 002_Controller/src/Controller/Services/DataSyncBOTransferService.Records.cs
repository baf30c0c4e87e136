using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MC = Controller.Constants.MasterConstants;

namespace Controller.Services
{
    /// <summary>
    /// The records the branch and its head office exchange: a master goes as the whole DTO its service keeps
    /// (AccountService, GroupService, ItemService, UnitMasterService, BSMastService, MCMastService; the short
    /// masters through ShortMasterService), a voucher as its InvoiceDTO's JSON. The receiving side drops the
    /// codes that only mean something in the sending company and finds masters, series and references by name.
    /// </summary>
    public partial class DataSyncBOTransferService
    {
        private static readonly JsonSerializerSettings recordSettings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

        /// <summary>The master of the type and name as its service keeps it, as JSON; null when there is none.</summary>
        internal static string masterRecord(int type, string name)
        {
            object dto;
            switch (type)
            {
                case MC.ACC_MAST: dto = new AccountService().getAccountByName(name); break;
                case MC.AGRP_MAST:
                case MC.IGRP_MAST: dto = new GroupService().GetGroupByName((short)type, name); break;
                case MC.ITEM_MAST: dto = new ItemService().getItemByName(name); break;
                case MC.UNIT_MAST: dto = new UnitMasterService().getUnitMasterByName(name); break;
                case MC.BS_MAST: dto = new BSMastService().getBsMastByName(name); break;
                case MC.MC_MAST: dto = new MCMastService().getMCMasterByName((short)type, name); break;
                default: dto = new ShortMasterService().getShortMasterByName(name, (short)type); break;
            }
            return dto == null ? null : JsonConvert.SerializeObject(dto, recordSettings);
        }

        /// <summary>
        /// Creates the master from its record, or modifies the master of that name through its service. The short
        /// masters are matched by name only (a voucher series' name repeats over voucher types): one of the name
        /// counts as applied. A record without data counts as applied when the master exists.
        /// </summary>
        internal static bool applyMaster(int type, string name, string record, out string error)
        {
            error = "";
            bool exists = MasterHelper.MasterName2CodeIfExist(name, type) > 0;
            string json = string.IsNullOrWhiteSpace(record) ? null : withoutLocalCodes(record);
            if (json == null || (exists && !wholeRecordTypes.Contains(type)))
            {
                if (exists) return true;
                error = "Master does not exist.";
                return false;
            }
            switch (type)
            {
                case MC.ACC_MAST:
                    var acc = JsonConvert.DeserializeObject<AccountDTO>(json);
                    return exists ? new AccountService().modifyAccount(name, acc, ref error) : new AccountService().createAccount(acc, ref error);
                case MC.AGRP_MAST:
                case MC.IGRP_MAST:
                    var grp = JsonConvert.DeserializeObject<GroupMastDTO>(json);
                    return exists ? new GroupService().ModifyGroup((short)type, name, grp, ref error) : new GroupService().CreateGroup((short)type, grp, ref error);
                case MC.ITEM_MAST:
                    var item = JsonConvert.DeserializeObject<ItemDTO>(json);
                    return exists ? new ItemService().modifyItem(name, item, ref error) : new ItemService().createItem(item, ref error);
                case MC.UNIT_MAST:
                    var unit = JsonConvert.DeserializeObject<UnitMastDTO>(json);
                    return exists ? new UnitMasterService().modifyUnitMaster(name, unit, ref error) : new UnitMasterService().createUnitMaster(unit, ref error);
                case MC.BS_MAST:
                    var bs = JsonConvert.DeserializeObject<BSMastDTO>(json);
                    return exists ? new BSMastService().modifyBSMast(name, bs, ref error) : new BSMastService().createBSMast(bs, ref error);
                case MC.MC_MAST:
                    var mc = JsonConvert.DeserializeObject<MCMastDTO>(json);
                    return exists ? new MCMastService().modifyMCMaster((short)type, name, mc, ref error) : new MCMastService().saveMCMaster(mc, ref error);
                default:
                    return new ShortMasterService().createShortMaster(JsonConvert.DeserializeObject<ShortMasterDTO>(json), ref error);
            }
        }

        private static readonly int[] wholeRecordTypes = { MC.ACC_MAST, MC.AGRP_MAST, MC.IGRP_MAST, MC.ITEM_MAST, MC.UNIT_MAST, MC.BS_MAST, MC.MC_MAST };

        /// <summary>The record without its numeric Code and tmp...Code... members (codes of the sending company).</summary>
        internal static string withoutLocalCodes(string json)
        {
            var root = JToken.Parse(json) as JContainer;
            if (root == null) return json;
            foreach (var p in root.Descendants().OfType<JProperty>()
                .Where(p => p.Value.Type == JTokenType.Integer && (p.Name == "Code" || (p.Name.StartsWith("tmp") && p.Name.Contains("Code")))).ToList())
                p.Remove();
            return root.ToString(Formatting.None);
        }
    }
}
