/*
 * Reconciliation row keyed by VchRef, AutoVoucher, Account and ChequeVoucher. It mirrors
 * VchReconcileDTO except that VchAmt is a double, AutoChqVoucher is added and IsAutoRecon is an
 * int rather than a bool.
 */
namespace Controller.DTOs
{
    public partial class VchReconDTO
    {
        public string VchRef { get; set; }
        public string VchRefNo { get; set; }
        public int VchType { get; set; }
        public string VchSubRef { get; set; }
        public long AutoVoucher { get; set; }
        public double VchAmt { get; set; }
        public long Account { get; set; }

        public int VchMode { get; set; }
        public long ChequeVoucher { get; set; }

        public int IsAutoRecon { get; set; }
        public long AutoChqVoucher { get; set; }
    }
}
