namespace Presentation.Views
{
    using System.Windows.Controls;
    using Presentation.ViewModels;

    /// <summary>
    /// Configure barcode number encoding (0-9 custom digit mapping + decimal).
    /// </summary>
    public partial class FrmBCEncodeNumConfig : Page
    {
        private FrmBCEncodeNumConfigViewModel viewModel;

        public FrmBCEncodeNumConfig()
        {
            InitializeComponent();

            // The view model is set as DataContext before the boxes are configured.
            this.viewModel = new FrmBCEncodeNumConfigViewModel();
            this.DataContext = this.viewModel;
            this.initializeControls();
        }

        /// <summary>
        /// Each digit 0-9 gets a string box limited to one character, so a digit maps to at most
        /// one character. The decimal box is numeric and keeps the QuaraNex defaults for length and
        /// decimals.
        /// </summary>
        private void initializeControls()
        {
            // Configure digit 0-9 QuaraNex fields (single character, string type)
            this.TxtCode0.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode0.MaxChar = 1;

            this.TxtCode1.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode1.MaxChar = 1;

            this.TxtCode2.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode2.MaxChar = 1;

            this.TxtCode3.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode3.MaxChar = 1;

            this.TxtCode4.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode4.MaxChar = 1;

            this.TxtCode5.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode5.MaxChar = 1;

            this.TxtCode6.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode6.MaxChar = 1;

            this.TxtCode7.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode7.MaxChar = 1;

            this.TxtCode8.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode8.MaxChar = 1;

            this.TxtCode9.BoxType = Controls.QuaraNex.BoxTypes.Str;
            this.TxtCode9.MaxChar = 1;

            // Configure decimal QuaraNex field (number type)
            this.TxtCodeDecimal.BoxType = Controls.QuaraNex.BoxTypes.Num;
        }
    }
}
