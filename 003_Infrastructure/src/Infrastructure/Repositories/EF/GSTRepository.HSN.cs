using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Controller.DTOs;
using Infrastructure.Repositories.EF.Helpers;
using Newtonsoft.Json;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The HSN/SAC codes of the items with their main units, read from the item records (Config
    /// ItemRepository.RECTYPE_ITEM_XML: the HSNCode element, the unit of the ItemDTO in its Dto element).
    /// </summary>
    public partial class GSTRepository
    {
        /// <summary>Each item's HSN/SAC, its main unit's name and that unit master's code (0 when it is none).</summary>
        private List<(int Item, string Hsn, string Unit, int UnitCode)> itemHsnUnits()
        {
            var result = new List<(int, string, string, int)>();
            foreach (var row in oDbcontext.ConfigSet.Where(c => c.RecType == ItemRepository.RECTYPE_ITEM_XML).ToList())
            {
                if (string.IsNullOrWhiteSpace(row.Value)) continue;
                XElement root = XElement.Parse(row.Value);
                string json = root.Element("Dto")?.Value;
                var dto = string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<ItemDTO>(json);
                string hsn = (dto?.HSNCode ?? root.Element("HSNCode")?.Value ?? "").Trim();
                string unit = (dto?.MainUnit ?? dto?.MainUnitName ?? "").Trim();
                int unitCode = unit.Length == 0 ? 0 : ShortMasterStore.FindByName(oDbcontext, MC.UNIT_MAST, unit)?.Code ?? 0;
                result.Add((row.Code, hsn, unit, unitCode));
            }
            return result;
        }

        private static List<GeneralDTO> distinctHsnUnits(IEnumerable<(int Item, string Hsn, string Unit, int UnitCode)> items)
            => items.GroupBy(x => (x.Hsn.ToUpperInvariant(), x.UnitCode)).Select(g => g.First())
                .OrderBy(x => x.Hsn, StringComparer.OrdinalIgnoreCase).ThenBy(x => x.Unit, StringComparer.OrdinalIgnoreCase)
                .Select(x => new GeneralDTO { S1 = x.Hsn, L1 = x.UnitCode, S3 = x.Unit, S2 = "" }).ToList();

        /// <summary>
        /// For the bulk HSN validation: the distinct HSN/SAC and main unit pairs of the items (of the item
        /// group groupCode and its sub-groups when given; items with no HSN/SAC too): S1 the code, L1 the
        /// unit's code, S3 its name, S2 the description saved for the code (loadHSNCodeDesc), "" when none.
        /// </summary>
        public List<GeneralDTO> getHSNDataForBulk(long groupCode)
        {
            var items = itemHsnUnits();
            if (groupCode > 0)
            {
                var inGroup = new HashSet<long>((oMastRepo ?? new MasterServiceRepository(oDbcontext)).getAllChildArr(groupCode, MC.ITEM_MAST));
                items = items.Where(x => inGroup.Contains(x.Item)).ToList();
            }
            var descs = loadHSNCodeDesc();
            var rows = distinctHsnUnits(items);
            foreach (var r in rows)
                r.S2 = descs.Where(d => string.Equals((d.S1 ?? "").Trim(), r.S1, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(d => d.L1 == r.L1 ? 0 : 1).Select(d => d.S2).FirstOrDefault() ?? "";
            return rows;
        }

        /// <summary>The distinct HSN/SAC and main unit pairs of the items that have a code: S1, L1 the unit's code, S3 its name.</summary>
        public List<GeneralDTO> getDistinctHSNAndUnitCodes() => distinctHsnUnits(itemHsnUnits().Where(x => x.Hsn.Length > 0));
    }
}
