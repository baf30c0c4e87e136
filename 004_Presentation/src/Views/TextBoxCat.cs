namespace Presentation.Views
{
    /// <summary>
    /// Named QuaraNex box kinds (QuaraNex.BoxType) used by the grid editors of frmDataFreezeSelected and
    /// FrmVchConfigControlMaster; the numbers are QuaraNex's own (QuaraNex.ValidateKey: 2 = BT_DATE, 4 = BT_LIST).
    /// </summary>
    public enum TextBoxCat
    {
        Date = 2,
        Catalogue = 4
    }
}
