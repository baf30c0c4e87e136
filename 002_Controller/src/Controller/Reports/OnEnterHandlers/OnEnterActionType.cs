/*
 * Actions an Enter on a report row can lead to. The last four names alias earlier members and
 * share their values, so they compare equal to those members.
 */
namespace Controller.Reports.OnEnterHandlers
{
    public enum OnEnterActionType
    {
        None,
        OpenVoucher,
        OpenSubReport,
        ModifyMaster,
        ShowChoiceDialog,
        ShowMessage,
        ShowOnEnterChs,
        OpenChoiceDialog,
        ShowClosingStockDialog,
        // Names the 004 callers use for the same actions.
        SubReport = OpenSubReport,
        VoucherEdit = OpenVoucher,
        MasterEntry = ModifyMaster,
        MultipleRecords = OpenChoiceDialog
    }
}
