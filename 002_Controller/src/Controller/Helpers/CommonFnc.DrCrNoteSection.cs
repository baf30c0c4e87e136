using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// The section (nature of transaction) of a debit/credit note's GST detail (ManualDrCrSection,
        /// ItemGstDetDTO.DCNoteSection) and the text the note screen shows for it.
        /// </summary>
        private static readonly Dictionary<int, string> DrCrNoteSections = new Dictionary<int, string>
        {
            { (int)ManualDrCrSection.supply, "Supply" },
            { (int)ManualDrCrSection.deemedexport, "Deemed Export" },
            { (int)ManualDrCrSection.subjToIgst, "Export/SEZ (With IGST)" },
            { (int)ManualDrCrSection.subjNoIgst, "Export/SEZ (Without IGST)" },
            { (int)ManualDrCrSection.exempt, "Exempt" },
            { (int)ManualDrCrSection.nilRated, "Nil Rated" },
            { (int)ManualDrCrSection.nonGST, "Non-GST" },
        };

        /// <summary>Text of a note section; "" for 0 or an unknown section.</summary>
        public static string SectionDrCrNoteInt2Str(int section)
        {
            return DrCrNoteSections.TryGetValue(section, out string text) ? text : "";
        }

        /// <summary>Section of a note-section text (the shown text, any case); 0 when unknown.</summary>
        public static short SectionDrCrNoteStr2Int(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            string t = text.Trim();
            foreach (var kv in DrCrNoteSections)
                if (string.Equals(kv.Value, t, StringComparison.OrdinalIgnoreCase)) return (short)kv.Key;
            return 0;
        }

        /// <summary>
        /// A state given by its code as the company settings keep it (CompSettings.State): form 1 its name,
        /// any other form its GST state code (TIN digits); "" when there is no such state.
        /// </summary>
        public static string statePDCode2Name(long stateCode, int form)
        {
            return form == 1 ? stateCode2Name(stateCode) : MasterHelper.stateCode2TinDigit(stateCode);
        }
    }
}
