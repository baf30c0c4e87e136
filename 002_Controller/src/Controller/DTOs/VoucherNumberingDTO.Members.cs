using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VoucherNumberingDTO members the program reads and sets.
    /// </summary>
    public partial class VoucherNumberingDTO
    {
        public int AutoEmbedFormat { get; set; }
        public int BlankBillNo { get; set; }
        public int BookSize { get; set; }
        public string BookStartingNo { get; set; }
        public int DuplicateBillNo { get; set; }
        public string EmbbededDateSeparator { get; set; }
        public int EmbedDateAsPrefixSuffix { get; set; }
        public long EndingNo { get; set; }
        public bool FixNumLen { get; set; }
        public bool MaintainBookNo { get; set; }
        public int NoOfDigits { get; set; }
        public int NumberingType { get; set; }
        public string PadChar { get; set; }
        public string Prefix { get; set; }
        public int ReNumFrequency { get; set; }
        public bool RenumFlag { get; set; }
        public bool SpecifyEndingNo { get; set; }
        public long StartingNo { get; set; }
        public string Suffix { get; set; }
        public int VSCode { get; set; }
        public int WarningBeforeNoOfVchLeft { get; set; }
        public string WarningMessage { get; set; }
    }
}
