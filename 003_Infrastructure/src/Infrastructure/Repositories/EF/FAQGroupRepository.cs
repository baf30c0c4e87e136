using System;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// FAQ groups (enquiry and support), one FAQGroup row each; names are unique within a master type.
    /// mode 1 adds a group, any other mode modifies the group groupCode.
    /// </summary>
    public class FAQGroupRepository : IFAQGroupRepository
    {
        private readonly IMasterDbContext oDbcontext;

        public FAQGroupRepository(IMasterDbContext dbContext)
        {
            oDbcontext = dbContext;
        }

        private static string key(string s) => (s ?? string.Empty).Trim().ToUpperInvariant();

        private FAQGroupEntity byName(string name, short masterType)
            => oDbcontext.FAQGroupSet.Where(g => g.MasterType == masterType).ToList().FirstOrDefault(g => key(g.Name) == key(name));

        public bool saveFAQGroup(int groupCode, FAQGroupDTO group, int mode, ref string errorMessage)
        {
            string name = (group?.Name ?? group?.GroupName ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                errorMessage = "FAQ group name cannot be blank.";
                return false;
            }
            try
            {
                var clash = byName(name, group.MasterType);
                if (mode == 1)
                {
                    if (clash != null)
                    {
                        errorMessage = "FAQ group '" + name + "' already exists.";
                        return false;
                    }
                    int code = groupCode > 0 && !oDbcontext.FAQGroupSet.Any(g => g.Code == groupCode) ? groupCode : getLastFAQGroupCode() + 1;
                    oDbcontext.FAQGroupSet.Add(new FAQGroupEntity { Code = code, MasterType = group.MasterType, Name = name });
                }
                else
                {
                    var stored = oDbcontext.FAQGroupSet.FirstOrDefault(g => g.Code == groupCode);
                    if (stored == null)
                    {
                        errorMessage = "FAQ group not found.";
                        return false;
                    }
                    if (clash != null && clash.Code != groupCode)
                    {
                        errorMessage = "FAQ group '" + name + "' already exists.";
                        return false;
                    }
                    stored.Name = name;
                }
                oDbcontext.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        public FAQGroupDTO loadFAQGroup(int groupCode, short masterType, ref string errorMessage)
        {
            var stored = oDbcontext.FAQGroupSet.FirstOrDefault(g => g.Code == groupCode && g.MasterType == masterType);
            if (stored == null)
            {
                errorMessage = "FAQ group not found.";
                return null;
            }
            return new FAQGroupDTO { Code = stored.Code.ToString(), GroupId = stored.Code, MasterType = stored.MasterType, Name = stored.Name, GroupName = stored.Name };
        }

        public int getLastFAQGroupCode() => oDbcontext.FAQGroupSet.Select(g => (int?)g.Code).Max() ?? 0;

        /// <summary>
        /// The two "Others" groups stay, since FAQs fall back to them.
        /// </summary>
        public bool canDeleteFAQGroup(int groupCode, ref string errorMessage)
        {
            if (groupCode == MasterConstants.FAQ_GRP_ENQUIRY_OTHERS || groupCode == MasterConstants.FAQ_GRP_SUPPORT_OTHERS)
            {
                errorMessage = "The 'Others' FAQ group cannot be deleted.";
                return false;
            }
            if (!oDbcontext.FAQGroupSet.Any(g => g.Code == groupCode))
            {
                errorMessage = "FAQ group not found.";
                return false;
            }
            return true;
        }

        public bool deleteFAQGroup(int groupCode, ref string errorMessage)
        {
            if (!canDeleteFAQGroup(groupCode, ref errorMessage)) return false;
            foreach (var g in oDbcontext.FAQGroupSet.Where(g => g.Code == groupCode).ToList())
                oDbcontext.FAQGroupSet.Remove(g);
            oDbcontext.SaveChanges();
            return true;
        }

        public int faqGroupName2Code(string name, short masterType) => byName(name, masterType)?.Code ?? 0;

        public string faqGroupCode2Name(int groupCode) => oDbcontext.FAQGroupSet.Where(g => g.Code == groupCode).Select(g => g.Name).FirstOrDefault() ?? string.Empty;
    }
}
