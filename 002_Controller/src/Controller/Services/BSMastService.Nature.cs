using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Newtonsoft.Json.Linq;

namespace Controller.Services
{
    /// <summary>
    /// The bill sundry master screen's (BSMast) members: nature codes to their option texts and
    /// back, reading a bill sundry as a BSMastDTO, and saving one from a BSMastDTO. A bill sundry
    /// keeps its nature in Option1, its type in Option2 and "MRP over and above" in Flag1 (the
    /// repository's Master1 layout); the whole DTO (accounting, basis, percent, default value ...)
    /// goes with the record as Dto and is kept beside it.
    /// </summary>
    public partial class BSMastService
    {
        /// <summary>
        /// Nature codes the screen offers with their texts. "Others", "CGST", "IGST", "Discount" and
        /// "Round Off" are the texts OcrBsOptions names; 51 is shown as "SGST" or, for union
        /// territories, "UTGST" (both read back as 51). Codes whose text the program names nowhere
        /// show as "Nature n".
        /// </summary>
        private static readonly Dictionary<int, string> natureTexts = new Dictionary<int, string>
        {
            { 0, "Others" }, { 1, "Sales Tax" }, { 2, "Surcharge" }, { 3, "Addl. Surcharge" },
            { 31, "Discount" }, { 41, "Entry Tax" }, { 51, "SGST" }, { 52, "CGST" }, { 53, "IGST" },
            { 54, "Cess" }, { 55, "Addl. Cess" }, { 93, "Round Off" },
        };

        public string BSNatureNo2Str(int nature) => natureTexts.TryGetValue(nature, out var text) ? text : "Nature " + nature;

        /// <summary>Text to nature code; unknown text is 0 (Others).</summary>
        public int BSNatureStr2No(string text)
        {
            string t = (text ?? "").Trim();
            if (string.Equals(t, "UTGST", System.StringComparison.OrdinalIgnoreCase)) return 51;
            foreach (var pair in natureTexts)
                if (string.Equals(pair.Value, t, System.StringComparison.OrdinalIgnoreCase)) return pair.Key;
            if (t.StartsWith("Nature ") && int.TryParse(t.Substring(7), out int code)) return code;
            return 0;
        }

        /// <summary>The bill sundry of the name; null when there is none.</summary>
        public BSMastDTO getBsMastByName(string name) => _repository.getBSMastDTOByName(name);

        public bool createBSMast(BSMastDTO dto, ref string msg) => _repository.createBSMast(toRecordJson(dto, 0), ref msg);

        /// <summary>Saves dto over the bill sundry now named oldName (which may be renamed).</summary>
        public bool modifyBSMast(string oldName, BSMastDTO dto, ref string msg)
        {
            var old = _repository.getBSMastDTOByName(oldName);
            if (old == null)
            {
                msg = "Bill sundry not found.";
                return false;
            }
            return _repository.modifyBSMast(toRecordJson(dto, old.tmpCode), "Name,Alias,PrintName,Option1,Option2,Flag1", ref msg);
        }

        private static string toRecordJson(BSMastDTO dto, long code)
        {
            var record = new JObject
            {
                ["Name"] = dto?.Name,
                ["Alias"] = dto?.Alias,
                ["PrintName"] = dto?.PrintName,
                ["Option1"] = dto?.BSNatureInt ?? 0,
                ["Option2"] = dto?.Type ?? 0,
                ["Flag1"] = dto?.MRPOverNAbove ?? false,
                ["Dto"] = dto == null ? null : Newtonsoft.Json.JsonConvert.SerializeObject(dto),
            };
            if (code != 0) record["Code"] = code;
            return record.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
