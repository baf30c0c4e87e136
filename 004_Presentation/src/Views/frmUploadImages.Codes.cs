namespace Presentation.Views
{
    public partial class frmUploadImages
    {
        /// <summary>QuaraNex box kinds (QuaraNex.BoxType) this page sets: any text is the plain kind 0.</summary>
        private static class CConsSystem
        {
            public enum CSBoxText { AnyText = 0 }
        }
    }
}
