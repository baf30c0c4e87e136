/*
 * Describes the control masters attached to a voucher. ControlMasterForVchDTO holds level, ledger
 * and head references with a list flag. ControlMastersInVchDTO groups six of them by role under a
 * voucher number, and each is null until set.
 */
namespace Controller.DTOs
{
    public partial class ControlMasterForVchDTO
    {
        public int LevelRef { get; set; }
        public bool ForList { get; set; }
        public int LedRef { get; set; }
        public long HeadRef { get; set; }
    }
    public partial class ControlMastersInVchDTO
    {
        public long VoucherNo { get; set; }
        public ControlMasterForVchDTO AccCtlMaster { get; set; }
        public ControlMasterForVchDTO CusAccMaster { get; set; }
        public ControlMasterForVchDTO SuppAccMaster { get; set; }
        public ControlMasterForVchDTO OthAccList1 { get; set; }
        public ControlMasterForVchDTO OthAccList2 { get; set; }
        public ControlMasterForVchDTO OthAccCtrlMaster { get; set; }
    }
}
