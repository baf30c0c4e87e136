/*
 * Has the same members as VchReconDTO except AutoChqVoucher, but VchAmt is a decimal here. Values
 * moving between the two types convert between double and decimal.
 */
namespace Controller.DTOs
{

    using Newtonsoft.Json;
    public class VchReconcileDTO
    {
        public string VchRef { get; set; }
        public string VchRefNo { get; set; }
        public int VchType { get; set; }
        public string VchSubRef { get; set; }
        public long AutoVoucher { get; set; }
        public decimal VchAmt { get; set; }
        public long Account { get; set; }

        public int VchMode { get; set; }
        public long ChequeVoucher { get; set; }
        public int IsAutoRecon { get; set; }
    }
}
