/*
 * Numbering settings for one VchType within a company code and sub-code. It carries prefixes,
 * start and destination numbers, and reference display flags as a plain auto-property record.
 */
namespace Controller.DTOs
{
    public class VchNumberingDTO
    {
        public int MyCompCode { get; set; }

        public int VchType { get; set; }

        /// <summary>
        /// long here, while VchRequestDTO keeps MyCompSubCode as a short.
        /// </summary>
        public long MyCompSubCode { get; set; }

        public long VchOption { get; set; }

        public string VchName { get; set; }
        public string VchPrefix { get; set; }
        /// <summary>
        /// SourceVchPrefix sits beside VchPrefix, and IsVchPrefix is a separate flag; nothing in
        /// the class keeps the three consistent.
        /// </summary>
        public string SourceVchPrefix { get; set; }
        public bool IsVchPrefix { get; set; }
        public int VchStNo { get; set; }

        public bool VchFlip { get; set; }

        public int VchDestNo { get; set; }

        public bool IsFinYearEnabled { get; set; }
        public int VchDrCrCharEnableType { get; set; }
        public string VchCrPre { get; set; }
        public int VchAutoFlg { get; set; }

        public int VchRefShow { get; set; }

        public int VchRefUplFunc { get; set; }
        public int VchRefNoEdit { get; set; }

        public int VchRefMand { get; set; }
        public int VchViewFromPage { get; set; }

        public int VchRefVisible { get; set; }
        public long FrightDefAccVal { get; set; }

        public string VchClassDefAccLabel { get; set; }

        public bool IsBilledWarehouseMand { get; set; }

        public bool IsShippWarehouseMand { get; set; }
        public long VchPatrnArea { get; set; }
    }
}
