using System.Collections.Generic;

namespace Controller.OCR
{
    /// <summary>
    /// The choice lists and switches the OCR master-mapping screen offers when a missing master is created
    /// there (groups, states, tax categories, dealer types, bill-sundry kinds, unit UQCs).
    /// </summary>
    public partial class OcrMasterMappingDataDTO
    {
        public List<string> AccountGroups { get; set; } = new();
        public List<string> ItemGroups { get; set; } = new();
        public List<string> StateList { get; set; } = new();
        public List<string> TaxCategories { get; set; } = new();
        public List<string> DealerTypes { get; set; } = new();
        public List<string> BSTypes { get; set; } = new();
        public List<string> BSNatures { get; set; } = new();
        public List<string> BSBases { get; set; } = new();
        public List<string> UqcList { get; set; } = new();
        public List<string> UqcEInvoiceList { get; set; } = new();
        public List<string> UqcEWayBillList { get; set; } = new();

        public bool RequireUqc { get; set; }
        public bool RequireUqcEInvoice { get; set; }
        public bool RequireUqcEWayBill { get; set; }
        public bool ShowAltUnit { get; set; }
    }
}
