using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The GSTINDetDTO members the program reads and sets.
    /// </summary>
    public partial class GSTINDetDTO
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string CentreJurisdiction { get; set; }
        public string CentreJurisdictionCode { get; set; }
        public string ConstitutionOfBusiness { get; set; }
        public int DealerType { get; set; }
        public int FilingMode { get; set; }
        public string GSTIN { get; set; }
        public bool IsValid { get; set; }
        public DateTime LastValidatedOn { get; set; }
        public string NatureOfBusiness { get; set; }
        public string NatureOfBusinessActivity { get; set; }
        public DateTime RegistrationDate { get; set; }
        public string StateJurisdiction { get; set; }
        public string StateJurisdictionCode { get; set; }
        public string Status { get; set; }
        public string TaxpayerType { get; set; }
    }
}
