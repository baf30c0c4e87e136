/*
 * Creates, renames and reads group masters through ShortMasterStore and Help1Store on the shared
 * context, and keeps each group's whole GroupMastDTO as JSON in a Config row. Groups are found by
 * name or alias within a master type. That type comes from the parent, the entity or the caller,
 * with the account group type as fallback.
 */
using System;
using System.Linq;
using Infrastructure.Repositories.EF.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Domain.ViewModels;
using Domain;
using Domain.Extensions;
using System.Data.Entity;
using Domain.Constants;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    public class GroupRepository : IGroupRepository
    {
        private readonly object oTrans = null;
        private object oLocalClsMast = null;

        private readonly IMasterDbContext oDbcontext;

        public GroupRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        /// <summary>
        /// Adds a group under the group parentCode, of the parent's master type (an account group
        /// when the parent is not found).
        /// </summary>
        public bool createGroup(short parentCode, string name, ref string errorMessage)
        {
            // The parent is looked up by code in any master type; when it is missing, the group is
            // still made, as an account group under that code.
            var parent = oDbcontext.Master1Set.FirstOrDefault(m => m.Code == parentCode);
            short type = parent?.MasterType ?? Controller.Constants.MasterConstants.AGRP_MAST;
            // The callback sets the parent code on the new row inside Create.
            return ShortMasterStore.Create(oDbcontext, type, name, ref errorMessage, m => m.ParentGroupCode = parentCode) != null;
        }

        /// <summary>
        /// Renames the group groupCode to name, with localName as its print name.
        /// </summary>
        public bool modifyGroup(short groupCode, string name, string localName, ref string errorMessage)
        {
            // Finds the group by code in any master type.
            var group = oDbcontext.Master1Set.FirstOrDefault(m => m.Code == groupCode);
            if (group == null)
            {
                errorMessage = "Group not found.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                errorMessage = "Name cannot be blank.";
                return false;
            }
            // The clash check stays within the group's own master type, and its own name is not a
            // clash.
            var clash = ShortMasterStore.FindByName(oDbcontext, group.MasterType, name);
            if (clash != null && clash.Code != group.Code)
            {
                errorMessage = "'" + name.Trim() + "' already exists.";
                return false;
            }
            group.Name = name.Trim();
            // A blank local name makes the print name equal the new name.
            group.PrintName = string.IsNullOrWhiteSpace(localName) ? group.Name : localName.Trim();
            group.ModifiedOn = DateTime.Now;
            Help1Store.Keep(oDbcontext, group);
            oDbcontext.SaveChanges();
            return true;
        }

        public bool createGroup(Master1Entity group)
        {
            if (group == null) return false;
            string error = null;
            // A MasterType of 0 falls back to the account group type; the entity is serialized so
            // Create fills the new row from it.
            short type = group.MasterType != 0 ? group.MasterType : Controller.Constants.MasterConstants.AGRP_MAST;
            return ShortMasterStore.Create(oDbcontext, type, group.Name, ref error,
                m => ShortMasterStore.ApplyJson(m, Newtonsoft.Json.JsonConvert.SerializeObject(group))) != null;
        }

        /// <summary>
        /// The group of type groupCode whose name or alias is aliasName, as JSON.
        /// </summary>
        public bool createGroup(Master1Entity group, ref string errorMessage)
            => group != null && ShortMasterStore.CreateFromEntity(oDbcontext, group.MasterType, group, ref errorMessage) != null;

        public bool modifyGroup(string oldName, Master1Entity group, ref string errorMessage)
        {
            if (group == null)
            {
                errorMessage = "No group data.";
                return false;
            }
            // oldName locates the group within the entity's master type; a null result from
            // ModifyFromEntity gives false.
            return ShortMasterStore.ModifyFromEntity(oDbcontext, group.MasterType, oldName, group, ref errorMessage) != null;
        }

        /// <summary>
        /// Config.RecType of a group's whole GroupMastDTO as the group screen saved it (Code = the group
        /// code, Value = JSON).
        /// </summary>
        public const short RECTYPE_GROUP_DTO = 186;

        public void saveGroupDTO(int code, Controller.DTOs.GroupMastDTO dto)
        {
            // A non-positive code or a null DTO is ignored without a message.
            if (code <= 0 || dto == null) return;
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(dto);
            // Updates the group's single Config row or adds it.
            var row = oDbcontext.ConfigSet.FirstOrDefault(c => c.RecType == RECTYPE_GROUP_DTO && c.Code == code);
            if (row == null) oDbcontext.ConfigSet.Add(new ConfigEntity { RecType = RECTYPE_GROUP_DTO, Code = code, Value = json });
            else row.Value = json;
            oDbcontext.SaveChanges();
        }

        /// <summary>
        /// Tries the name first, then the alias, both within the same type.
        /// </summary>
        public string getGroupByName(short groupCode, string aliasName)
            => ShortMasterStore.ToJson(ShortMasterStore.FindByName(oDbcontext, groupCode, aliasName) ?? byAlias(groupCode, aliasName));

        public bool checkIfGroupExists(short groupCode, string groupName) => ShortMasterStore.FindByName(oDbcontext, groupCode, groupName) != null;

        public bool checkIfAliasExists(short groupCode, string aliasName) => byAlias(groupCode, aliasName) != null;

        private Master1Entity byAlias(short groupCode, string alias)
        {
            string key = (alias ?? string.Empty).Trim().ToUpperInvariant();
            // A blank alias never matches.
            if (key.Length == 0) return null;
            // Loads every master of the type and compares trimmed, upper-cased aliases in memory;
            // the first match wins.
            return oDbcontext.Master1Set.Where(m => m.MasterType == groupCode).ToList()
                .FirstOrDefault(m => (m.Alias ?? string.Empty).Trim().ToUpperInvariant() == key);
        }
    }
}
