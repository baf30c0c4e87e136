namespace Presentation.Views
{
    /// <summary>
    /// QuaraNex box kinds (QuaraNex.BoxType) of the voucher print-configuration page (FrmVoucherConfigPrintVch):
    /// plain text, a number, and the format pick list (QuaraNex.ValidateKey: 0 plain, 1 BT_NUM, 4 BT_LIST).
    /// </summary>
    public enum TxtBoxName
    {
        NORMAL = 0,
        NUMERIC = 1,
        SELECTFORMAT = 4
    }
}
