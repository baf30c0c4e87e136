using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The VchGstSumDTO members the program reads and sets.
    /// </summary>
    public partial class VchGstSumDTO
    {
        public List<object> AccEntries { get; set; }
        public string Address { get; set; }
        public long BDStateCode { get; set; }
        public string BDStateTinDigit { get; set; }
        public string GSTIN { get; set; }
        public int GSTRepBasis { get; set; }
        public List<ItemGstDetDTO> ItemGstDet { get; set; } = new List<ItemGstDetDTO>();
        public short LocType { get; set; }
        public long PartyCode { get; set; }
        public string PartyName { get; set; }
        public long PartyStateCode { get; set; }
        public string PartyStateTinDigit { get; set; }
        public string PinCode { get; set; }
        public string Place { get; set; }
        public short Reason { get; set; }
        public short RecType { get; set; }
        public string SeriesName { get; set; }
        public string State { get; set; }
        public short TypeOfDealer { get; set; }
        // The voucher the summary belongs to and its place of supply, as the accounting vouchers set them.
        public long VchCode { get; set; }
        public string VchNo { get; set; }
        public long VchSeriesCode { get; set; }
        public long POSStateCode { get; set; }
        public string POSStateTinDigit { get; set; }
        public List<ItemGstDetDTO> ItemGSTDetCol { get; set; }
    }
}
