using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The TDSInfoDTO members the program reads and sets.
    /// </summary>
    public partial class TDSInfoDTO
    {
        public string AccName { get; set; }
        public string BSRCode { get; set; }
        public string BankName { get; set; }
        public string CertificateNo { get { return certificateNo; } set { certificateNo = value; } }
        public double CessAmt { get; set; }
        public double CessRate { get { return cessRate; } set { cessRate = value; } }
        public string ChallanNo { get; set; }
        public DateTime ChequeDate { get; set; }
        public string ChequeNo { get; set; }
        public DateTime DateOfCredit { get; set; }
        public DateTime EntryDate { get; set; }
        public object Feeus234E { get; set; }
        public double Interest { get; set; }
        public bool LowerRateApplicable { get; set; }
        public int Method { get; set; }
        public double Others { get; set; }
        public short Quarter { get; set; }
        public string ReasonForLowerRate { get; set; }
        public int Rectype { get; set; }
        public string RefNo { get { return refNo; } set { refNo = value; } }
        public double SHECessAmt { get; set; }
        public double SHECessRate { get; set; }
        public short SrNo { get; set; }
        public double SurchargeAmt { get; set; }
        public double SurchargeRate { get { return surchargeRate; } set { surchargeRate = value; } }
        public string TDSCategory { get; set; }
        public double TDSRate { get { return tdsRate; } set { tdsRate = value; } }
        public double TdsAmt { get; set; }
        public long TmpAccCode { get; set; }
        public long TmpCategoryCode { get; set; }
        public long TmpRefCode { get; set; }
        public double VchAmt { get; set; }
        public int VchCode { get; set; }
        public string VchType { get { return vchType; } set { vchType = value; } }
    }
}
