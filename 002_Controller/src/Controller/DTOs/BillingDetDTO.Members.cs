using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BillingDetDTO members the program reads and sets.
    /// </summary>
    public partial class BillingDetDTO
    {
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string AdharNo { get; set; }
        public string CSTNo { get; set; }
        public string DrugLicenceNo1 { get; set; }
        public string DrugLicenceNo2 { get; set; }
        public string Email { get; set; }
        public string FSSAINo { get; set; }
        public string GSTNo { get; set; }
        public int GSTRepBasis { get; set; }
        public string ITPAN { get; set; }
        public short MSMEType { get; set; }
        public string MobileNo { get; set; }
        public string PartyName { get; set; }
        public string STNo { get; set; }
        public long StateCode { get; set; }
        public short TypeOfDealer { get; set; }
        public string UdyamNo { get; set; }
        public bool tmpFound { get; set; }
        public string tmpStateName { get; set; }
    }
}
