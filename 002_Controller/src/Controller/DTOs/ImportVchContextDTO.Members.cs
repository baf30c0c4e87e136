using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ImportVchContextDTO members the program reads and sets.
    /// </summary>
    public partial class ImportVchContextDTO
    {
        public bool AddVouchers { get; set; }
        public object AmtConfig { get; set; }
        public bool AutoCalcCessAmount { get; set; }
        public bool AutoCalcItemAmount { get; set; }
        public bool AutoCalcTaxAmount { get; set; }
        public object BSConfig { get; set; }
        public int BSCount { get; set; }
        public object CompanyDoubleEntry { get; set; }
        public bool CreateNewMasters { get; set; }
        public int DefaultAccGroupCode { get; set; }
        public string DefaultAccGroupName { get; set; }
        public int DefaultItemGroupCode { get; set; }
        public string DefaultItemGroupName { get; set; }
        public int DefaultMCGroupCode { get; set; }
        public string DefaultMCGroupName { get; set; }
        public string DefaultMCName { get; set; }
        public string DefaultPartyName { get; set; }
        public int DefaultPaymtRcptModeAccCode { get; set; }
        public string DefaultPaymtRcptModeName { get; set; }
        public string DefaultSPAccName { get; set; }
        public string DefaultSaleOrPurcTypeName { get; set; }
        public int DefaultTaxCategoryCode { get; set; }
        public string DefaultTaxCategoryName { get; set; }
        public string DefaultTranTypeStr { get; set; }
        public int DefaultUnitCode { get; set; }
        public string DefaultUnitName { get; set; }
        public int EndRow { get; set; }
        public string FilePath { get; set; }
        public string GSTReportBasis { get; set; }
        public string HSNCode { get; set; }
        public bool IsGoogleSheet { get; set; }
        public object ItemConfig { get; set; }
        public int MCCode { get; set; }
        public int ModifiedVchOptions { get; set; }
        public bool ModifyVouchers { get; set; }
        public int PartyCode { get; set; }
        public int PdcType { get; set; }
        public bool PickCessRateFromItem { get; set; }
        public bool PickMRPFromItem { get; set; }
        public bool PickPriceFromItem { get; set; }
        public bool PickTaxRateFromItem { get; set; }
        public string ReferencesFor { get; set; }
        public int RepID { get; set; }
        public int SPAccCode { get; set; }
        public int SaleOrPurcTypeCode { get; set; }
        public int SeriesCode { get; set; }
        public int SheetNo { get; set; }
        public bool SilentImport { get; set; }
        public bool SkipItemsWithZeroQty { get; set; }
        public int StartRow { get; set; }
        public int TranType { get; set; }
        public string VchSeriesName { get; set; }
        public int VchType { get; set; }
        /// <summary>Voucher date used for rows whose date column is blank or unreadable.</summary>
        public DateTime DefaultDate { get; set; }
        /// <summary>Excel columns mapped to header (voucher-level) fields.</summary>
        public List<FormatFieldMapping> HeaderFields { get; set; } = new List<FormatFieldMapping>();
        /// <summary>Excel columns mapped to body (item / account row) fields.</summary>
        public List<FormatFieldMapping> BodyFields { get; set; } = new List<FormatFieldMapping>();
        /// <summary>Excel columns mapped to bill-sundry fields.</summary>
        public List<FormatFieldMapping> BSFields { get; set; } = new List<FormatFieldMapping>();
    }
}
