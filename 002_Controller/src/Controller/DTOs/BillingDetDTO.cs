/*
 * Holds one billing detail as private fields: many string key fields, a long id and week number,
 * short fee, VAT and frequency numbers, two bools and a nested SLDataDTO.
 */
namespace Controller.DTOs
{
    public partial class BillingDetDTO
    {
        private string _Sad_Ky;
        private string _Cex_Ky;
        private string _Trf_Ky;
        private string _Spd_Ky;
        private string _Com_Ky;
        private string _Pre_Ky;
        private string _Han_Ky;
        private string _So_Ky;
        private string _Debt_Ky;
        private bool _Da_fl;
        private long _Week_Nu;
        private bool _Annu_Fl;
        private string _Prmt_Ky;
        private string _Commodity_Ky;
        private string _Sch_Ky;
        private string _Btype_Ky;
        private string _Tariff_Ky;
        private long _Id;
        private string _Ecd_Tx;
        private string _Dbtl_Ky;
        /// <summary>
        /// Fee, VAT and frequency numbers are shorts, so each stays within -32768 to 32767 and
        /// defaults to 0.
        /// </summary>
        private short _Fee_Nu;
        private short _Vat_Nu;
        private string _Rretc_ky;
        private string _Bchg_ky;
        private short _BCfrq_Nu;
        /// <summary>
        /// A nested DTO that is null until assigned, so code reading its fields must check it
        /// first.
        /// </summary>
        private SLDataDTO _SLData;
    }
}
