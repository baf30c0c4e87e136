/*
 * Gathers the header fields, amounts, dates, codes and nested detail collections of a single
 * voucher record into one mutable object with no behavior. Most list and nested-object properties
 * are created empty when the object is built, so a new instance can be filled or enumerated
 * straight away; ExtData, Scheme and JVModId are the exceptions and start null. Values are spread
 * across double, long, int, short, string and DateTime, and several collections are untyped object
 * lists, so readers must cast and convert to the width and type each property uses.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class InvoiceDTO
    {
        /// <summary>
        /// Defaults to false, so a newly built record starts unselected.
        /// </summary>
        public bool IsSelected { get; set; }
        public long VchCode { get; set; }
        /// <summary>
        /// Short fields such as this one hold only -32768 to 32767; an unchecked cast from a larger
        /// int wraps, e.g. (short)40000 becomes -25536.
        /// </summary>
        public short BookSlNo { get; set; }
        public string GpCCode { get; set; }
        public string ChCode { get; set; }
        public string CCNo { get; set; }
        /// <summary>
        /// Unset DateTime properties keep DateTime.MinValue rather than null.
        /// </summary>
        public DateTime Date { get; set; }
        public DateTime GpCCDt { get; set; }
        public string HSNCode { get; set; }
        public int GpCAm { get; set; }
        public string Remarks { get; set; }
        public string LRNo { get; set; }
        public short AssCName { get; set; }
        public string GpCNam { get; set; }
        /// <summary>
        /// Amounts in double are binary floating point, so 0.1 + 0.2 yields 0.30000000000000004;
        /// equality checks on totals need a tolerance or rounding.
        /// </summary>
        public double AssAmt { get; set; }
        public double Gst { get; set; }
        public double BankCash { get; set; }
        public short Deduction { get; set; }
        public short GstAmt { get; set; }
        public short FCurCode { get; set; }
        public bool IsIGst { get; set; }
        public bool IsComm { get; set; }
        public double CommAmt { get; set; }
        /// <summary>
        /// Held as a string, not a DateTime, so any parsing and format rules are left to whoever
        /// reads or writes it.
        /// </summary>
        public string DueDt { get; set; }
        public short DocNo { get; set; }
        public double DspAmt { get; set; }
        public double DspBal { get; set; }
        public double GrossPkAmt { get; set; }
        public double BalAmt { get; set; }
        public double GandLAmt { get; set; }
        public double RoundValue { get; set; }
        /// <summary>
        /// Stored as text, so arithmetic on it needs a parse first, and an unset value is null
        /// rather than zero.
        /// </summary>
        public string HAmt { get; set; }
        public string VATPer { get; set; }
        public short DiscAmt { get; set; }
        public double CDiscAmt { get; set; }
        public double SpDisc { get; set; }
        public double CExDuty { get; set; }
        public double GrossDisc { get; set; }
        public double ED1Amt { get; set; }
        public double ED2Amt { get; set; }
        public double ED3Amt { get; set; }
        public double StEdAmt { get; set; }
        public string OEType { get; set; }
        public string TaxType { get; set; }
        public double TransDisc { get; set; }
        public double VatAmt { get; set; }
        public double AddVatAmt { get; set; }
        public double SurAmt { get; set; }
        public double TCSAmt { get; set; }
        public double TDSAmt { get; set; }
        public double OtherAmt { get; set; }
        public short VATAmt3 { get; set; }
        /// <summary>
        /// Detail collections start as empty lists, so a new record can be filled or looped over
        /// without null checks; the setter can still assign null.
        /// </summary>
        public List<AccDetail> AccDets { get; set; } = new List<AccDetail>();
        public List<ItemDetail> ItemDets { get; set; } = new List<ItemDetail>();
        /// <summary>
        /// Typed as List&lt;object&gt;, so any element type is accepted, and readers must cast each
        /// element to the type they expect.
        /// </summary>
        public List<object> ItemOtherDets { get; set; } = new List<object>();
        public List<BSDetail> BSDetails { get; set; } = new List<BSDetail>();
        public List<CCDataDTO> CCDet { get; set; } = new List<CCDataDTO>();
        /// <summary>
        /// Nested detail objects are created with the record, so their properties can be set
        /// directly on a fresh instance.
        /// </summary>
        public VchOtherInfoDTO Vcho { get; set; } = new VchOtherInfoDTO();
        public List<SubAccDetail> SbAccDet { get; set; } = new List<SubAccDetail>();
        public BillingDetDTO BDet { get; set; } = new BillingDetDTO();
        public string OType { get; set; }
        public List<AORADTO> AO { get; set; } = new List<AORADTO>();
        public List<AORADTO> AORefN { get; set; } = new List<AORADTO>();
        public List<AORADTO> ADEsc { get; set; } = new List<AORADTO>();
        public List<AORADTO> Airln { get; set; } = new List<AORADTO>();
        /// <summary>
        /// Several collections here are List&lt;object&gt;, while AO, AORefN, ADEsc, Airln and OpAP
        /// use AORADTO, so only those give typed access to their elements.
        /// </summary>
        public List<object> JArrVeh { get; set; } = new List<object>();
        public List<object> OpArr { get; set; } = new List<object>();
        public List<AORADTO> OpAP { get; set; } = new List<AORADTO>();
        public List<object> StoreArr { get; set; } = new List<object>();
        public List<object> FleetArr { get; set; } = new List<object>();
        public string TrID { get; set; }
        public DateTime TrDt { get; set; }
        public string TrNo { get; set; }
        public string PayMode { get; set; }
        public short PayModeSlNo { get; set; }
        public List<object> BarCodeArr { get; set; } = new List<object>();
        public List<object> MOArr { get; set; } = new List<object>();
        public short Docuno { get; set; }
        public string Printer { get; set; }
        public short GPSDocNo { get; set; }
        public bool CoFormat { get; set; }
        public List<object> OFtNm { get; set; } = new List<object>();
        public bool DocPrnt { get; set; }
        public List<object> OdrCCol { get; set; } = new List<object>();
        public string ECCType { get; set; }
        public double ECCPer { get; set; }
        public short ForceDocPrnt { get; set; }
        public bool OCFrmOK { get; set; }
        /// <summary>
        /// Has no initializer, so this stays null until assigned; code touching its members must
        /// check it first.
        /// </summary>
        public ExternalDataDTO ExtData { get; set; }
        public short ExtSlNo { get; set; }
        public bool IsExternal { get; set; }
        public OrgSalePurcDetDTO OSPDet { get; set; } = new OrgSalePurcDetDTO();
        public bool ReadJmtCode { get; set; }
        public SettlementDataDTO STDt { get; set; } = new SettlementDataDTO();
        public short Barcot { get; set; }
        /// <summary>
        /// VoucherDate and Date are independent properties; nothing here keeps them equal.
        /// </summary>
        public DateTime VoucherDate { get; set; }
        public string TAXect { get; set; }
        public string ALIdCst { get; set; }
        public string RevNo { get; set; }
        public DateTime InvDateRevReq { get; set; }
        public string JournalType { get; set; }
        public string PackingBillId { get; set; }
        public DateTime PackingBillDt { get; set; }
        public string AccountType { get; set; }
        public bool ExportTax { get; set; }
        /// <summary>
        /// The two summary objects are separate instances, so filling GstVchSum leaves AddGstVchSum
        /// unchanged.
        /// </summary>
        public VATJVDTO VTDet { get; set; } = new VATJVDTO();
        public GstJvDTO GstDet { get; set; } = new GstJvDTO();
        public VchGstSumDTO GstVchSum { get; set; } = new VchGstSumDTO();
        public VchGstSumDTO AddGstVchSum { get; set; } = new VchGstSumDTO();
        public bool PResult { get; set; }
        /// <summary>
        /// The approval flags default to false and ApprovalDet starts as an empty object, so an
        /// unset record reads as not approved, with default-valued details.
        /// </summary>
        public bool IsApproved { get; set; }
        public bool IsImport { get; set; }
        public ApprovalDetailsDTO ApprovalDet { get; set; } = new ApprovalDetailsDTO();
        public string CWBNumber { get; set; }
        public List<PackingDetailsDTO> PackingDetails { get; set; } = new List<PackingDetailsDTO>();
        public short RevisionCount { get; set; }
        public short OccrNo { get; set; }
        public short OdmltNo { get; set; }
        public short DispOdmltNo { get; set; }
        public string DispReason { get; set; }
        public bool DeviationRemarkRequired { get; set; }
        public short RevReasonType { get; set; }
        public short RevRemarkRequired { get; set; }
        public short MaintenanceMode { get; set; }
        public short ApprovalLevel { get; set; }
        public short VchStatus { get; set; }
        /// <summary>
        /// Codes here mix long, int and short widths, so copying between them can need explicit
        /// casts.
        /// </summary>
        public long TransID { get; set; }
        public int UserCode { get; set; }
        public int ACode { get; set; }
        public long JmtCode { get; set; }
        public int VType { get; set; }
        public int BookCode { get; set; }
        public int StoreCode { get; set; }
        public int AgentCode { get; set; }
        public int SalesmanCode { get; set; }
        public int RouteCode { get; set; }
        public int DeptCode { get; set; }
        public int ItemCount { get; set; }
        public double Amount { get; set; }
        public double flt { get; set; }
        public double Frght { get; set; }
        public double EstimatedCost { get; set; }
        public double TaxAmt { get; set; }
        public double ACurtotAmt { get; set; }
        public double OpenBal { get; set; }
        public double CurAMount { get; set; }
        public int SmartKey { get; set; }
        public string CurName { get; set; }
        public int ACCode { get; set; }
        public string OClName { get; set; }
        public string OAdd { get; set; }
        public DateTime AdjusBalDt { get; set; }
        public string CBranch { get; set; }
        public string AdjBillNo { get; set; }
        public string CrNote { get; set; }
        public short NatClCode { get; set; }
        /// <summary>
        /// Created empty with the record; no link to CurName is kept, so the two can disagree
        /// unless callers set both.
        /// </summary>
        public CurMastDTO CurRow { get; set; } = new CurMastDTO();
        public int CopyType { get; set; }
        public VchNumberingDTO VchNumbScheme { get; set; } = new VchNumberingDTO();
        public VchConfigDTO VchConfg { get; set; } = new VchConfigDTO();
        public STPTMastDTO STPTDet { get; set; } = new STPTMastDTO();
        public int PrintCount { get; set; }
        public List<object> ACtDt { get; set; } = new List<object>();
        public List<object> DueDt2 { get; set; } = new List<object>();
        public List<object> Fb47Cnt { get; set; } = new List<object>();
        public List<object> Col47Cnt { get; set; } = new List<object>();
        public bool NewFrmSet { get; set; }
        public int FormatCode { get; set; }
        public List<object> ComInfo { get; set; } = new List<object>();
        public List<object> AOExps { get; set; } = new List<object>();
        public List<object> Goods_Services_Spec { get; set; } = new List<object>();
        public List<object> CDBDet { get; set; } = new List<object>();
        /// <summary>
        /// Unlike most nested objects, has no initializer and is null on a new record.
        /// </summary>
        public SchemeInfoDTO Scheme { get; set; }
        public List<object> QTyp1 { get; set; } = new List<object>();
        /// <summary>
        /// Declared as object, so it takes any value; value types are boxed when stored and must be
        /// unboxed to their exact type when read.
        /// </summary>
        public object JVModId { get; set; }
        public string EVBillId { get; set; }
        public string EVBill { get; set; }
        public string ECR { get; set; }
        public string ExtRef { get; set; }
        public double CurrentForRate { get; set; }
        public double CurrentBalForAMt { get; set; }
        public string QTypName { get; set; }
        public string PartyName { get; set; }
        public bool VchWise { get; set; }
        public bool IsAdjuestBill { get; set; }
        public double CurrentCrntForAMt { get; set; }
        /// <summary>
        /// No code here derives RoundOffAmt or NetAmt from the other amounts; each holds whatever
        /// the caller stores.
        /// </summary>
        public double RoundOffAmt { get; set; }
        public double NetAmt { get; set; }
        public bool IsPDC { get; set; }
        public bool IsEVBill { get; set; }
        /// <summary>
        /// Null by default, like the other string properties.
        /// </summary>
        public string Narration { get; set; }
    }
}
