/*
 * Holds signature details as settable properties: party and company text, option flags and a
 * timestamp.
 */
using System;

namespace Controller.DTOs
{
    public class SignatureDetDTO
    {
        public string Association { get; set; }
        public string City { get; set; }
        public string Company { get; set; }
        public string CompGSTNNo { get; set; }
        public string GSTNo { get; set; }
        public string Ledger { get; set; }
        public string MaintainedBy { get; set; }
        public int MySignwithLedger_Option { get; set; }
        /// <summary>
        /// Null until assigned. The class fixes neither the array's length nor what each index
        /// means.
        /// </summary>
        public bool[] OGrp_ItemLedger { get; set; }
        public bool ToExpand { get; set; }
        public bool SigByMeCompulsory { get; set; }
        public DateTime TimeStamp { get; set; }
        public bool UseMyAddressOnlyForSign { get; set; }
    }
}
