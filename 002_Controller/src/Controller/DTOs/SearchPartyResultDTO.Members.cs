using System;

namespace Controller.DTOs
{
    /// <summary>
    /// The SearchPartyResultDTO members the party search screen reads (one found party or billing record).
    /// </summary>
    public partial class SearchPartyResultDTO
    {
        public string MobileNo { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Address4 { get; set; }
        public string Address5 { get; set; }
        public string ITPan { get; set; }
        public string GstOrTin { get; set; }
        public string Cst { get; set; }
        public string Aadhaar { get; set; }
        public int VchType { get; set; }
        public string VchNo { get; set; }
        public DateTime VchDate { get; set; }
        public int YearFlag { get; set; }
        public int MasterType { get; set; }
        public bool IsBilling { get; set; }
        public string FoundInTag { get; set; }
    }
}
