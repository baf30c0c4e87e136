namespace Presentation.Views
{
    public partial class FrmValidateGSTIN
    {
        /// <summary>QuaraNex box kinds (QuaraNex.BoxType) this page sets: a pick list (BT_LIST 4) and a master browse (BT_BROWSE1 5).</summary>
        private static class ControlType
        {
            public const int BoxNamesOnly = 4;
            public const int BoxMaster = 5;
        }
    }
}
