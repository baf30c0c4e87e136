namespace Controller.OCR
{
    /// <summary>
    /// The fields of a missing master that the OCR master-mapping screen shows and fills before creating it
    /// (or maps it to an existing master, MapToName). Kind is the master kind (MasterType).
    /// </summary>
    public partial class OcrPendingMasterDTO
    {
        public OcrMasterKind Kind { get => MasterType; set => MasterType = value; }
        public string Name { get; set; }
        public string Alias { get; set; }
        public string PrintName { get; set; }
        public string ParentGroup { get; set; }
        public string MapToName { get; set; }
        // Account
        public string GSTNo { get; set; }
        public string Address { get; set; }
        public string StateName { get; set; }
        public string Email { get; set; }
        public string Mobile { get; set; }
        public string BankName { get; set; }
        public string AccNo { get; set; }
        public string IFSC { get; set; }
        public int TypeOfDealer { get; set; }
        public double OpBalAmount { get; set; }
        public string DrCr { get; set; }
        // Item and unit
        public string HSNCode { get; set; }
        public string TaxCategory { get; set; }
        public string MainUnit { get; set; }
        public string AltUnit { get; set; }
        public double ConversionFactor { get; set; }
        public string UQC { get; set; }
        public string UQCEInvoice { get; set; }
        public string UQCEWayBill { get; set; }
        // Bill sundry
        public string BSType { get; set; }
        public string BSNature { get; set; }
        public string BSBasis { get; set; }
        public string BSAppliedOn { get; set; }
    }
}
