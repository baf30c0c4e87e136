/*
 * Holds extra values attached to a Vch: broker data, item details, remarks, tax and charge
 * amounts, mail and e-cheque details, PayBook and Rvpss amounts, bill references and invoice
 * status. It has no logic. Every amount is a double, and every reference member, including
 * ItemDetails and the nested DTOs, stays null until a caller assigns it.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public class VchExtraInfoDTO
    {
        /// <summary>
        /// BrokerMast is a public field, not a property, unlike every other member here, so code
        /// that enumerates or binds only properties through reflection will not see it.
        /// </summary>
        public BrokerMastDTO BrokerMast;

        public AccountDTO BrokerAccount { get; set; }

        public double BrokerRate { get; set; }

        public List<ItemDetail> ItemDetails { get; set; }

        public string VchRemarks { get; set; }

        /// <summary>
        /// Amounts from here on are double, a binary floating-point type, so 0.1 + 0.2 gives
        /// 0.30000000000000004 and exact equality checks on totals can fail.
        /// </summary>
        public double ScrollAmt { get; set; }

        public double TaxableAmt { get; set; }

        public double SGST { get; set; }

        public double VatInp { get; set; }

        public double VatOut { get; set; }

        public double CGST { get; set; }

        public double IGST { get; set; }

        public double BookCharges { get; set; }

        public double CessAcVal { get; set; }

        public double CessAcRate { get; set; }

        public double CessAmt { get; set; }

        public string MailVchName { get; set; }

        /// <summary>
        /// MailMailorPrint is a string, not a flag or enum, and this class puts no limit on its
        /// values.
        /// </summary>
        public string MailMailorPrint { get; set; }

        public string MailEmailAddress { get; set; }

        public string ECheqName { get; set; }

        public string ECheqPayName { get; set; }

        public string ECheqPayBank { get; set; }

        public string ECheqPayBranch { get; set; }

        public MCMastDTO MCMast { get; set; }

        public STPTMastDTO STPTMast { get; set; }

        public int PayBookNumberLeaves { get; set; }

        public double PayBookSlpAmt { get; set; }

        public double PayBookExtraCharges { get; set; }

        public double PayBookServiceCharges { get; set; }

        public double PayBookFixAmt { get; set; }

        public double RvpssCommtAmt { get; set; }

        public double RvpssProcAmt { get; set; }

        public double RvpssDueAmt { get; set; }

        public double RvpssPostAmt { get; set; }

        public double RvpssOrigAmt { get; set; }

        public double RvpssPrCash { get; set; }

        public double RvpssCess1Amt { get; set; }

        public double RvpssCess2Amt { get; set; }

        public double RvpssCess3Amt { get; set; }

        public double RvpssNetAmt { get; set; }

        public string RvpssAppRefNo { get; set; }

        public string RvpssVchRefNo { get; set; }

        public string RvpssChnRefno { get; set; }

        public string BillRefNo { get; set; }

        public double BillRefAmt { get; set; }

        public double BillRefPeriodAmt { get; set; }

        public double BillBalanceAmt { get; set; }

        public double BillBalanceRefAmt { get; set; }

        public double DNRefAmt { get; set; }

        public double TotalFreightPrepaid { get; set; }

        public double TotalFreightToPay { get; set; }

        public double CashWithdrawn { get; set; }

        public double ScrollFix { get; set; }

        public double FreightPrepaidFixed { get; set; }

        public double FreightToPayFixed { get; set; }

        public double LocalExciseDuty { get; set; }

        public double CentralExciseDuty { get; set; }

        public double AdditionalDuty { get; set; }

        public double OtherCharges { get; set; }

        public double DiscountAmt { get; set; }

        public double RoundOffAmt { get; set; }

        public double NetAmt { get; set; }

        public double GrossAmt { get; set; }

        /// <summary>
        /// Defaults to false when not set, so an absent value reads the same as an explicit no.
        /// </summary>
        public bool ItcEligible { get; set; }

        public string ProductId { get; set; }

        public string DeliveryType { get; set; }

        /// <summary>
        /// InvoiceStatus and InvoiceRcmType are bare ints; the codes they take are not defined in
        /// this class, and an unset value reads as 0.
        /// </summary>
        public int InvoiceStatus { get; set; }

        public int InvoiceRcmType { get; set; }
    }
}
