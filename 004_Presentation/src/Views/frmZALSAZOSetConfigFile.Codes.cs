namespace Presentation.Views
{
    public partial class frmZALSAZOSetConfigFile
    {
        /// <summary>QuaraNex box kinds (QuaraNex.BoxType) this page sets: plain text is kind 0.</summary>
        private static class QuaraNexBox
        {
            public static class TextBoxType
            {
                public const int String = 0;
            }
        }
    }
}
