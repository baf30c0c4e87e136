namespace Presentation.Views
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using Presentation.Controls;
    using Presentation.Services;
    using Presentation.ViewModels;

    /// <summary>
    /// Configure document copy labels (e.g., Original, Duplicate, Transport Copy, etc.).
    /// Allows user to set up to 5 custom labels per report.
    /// </summary>
    public partial class DocCopyType : Page
    {
        private DocCopyTypeViewModel vm;

        /// <summary>
        /// repId selects the report whose copy labels are edited. mode defaults to 2 and is passed
        /// unchanged to the view model.
        /// </summary>
        public DocCopyType(short repId, int mode = 2)
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            // Initialize ViewModel with report ID and mode
            this.vm = new DocCopyTypeViewModel(repId, mode);
            this.DataContext = this.vm;

            // Initialize control configuration
            this.initializeControls();

            // Wire up keyboard events
            this.wireEvents();
        }

        /// <summary>
        /// Initialize QuaraNex control configurations.
        /// </summary>
        private void initializeControls()
        {
            // Configure copy label text fields (max 50 characters each)
            this.TxtFirstCopy.BoxType = QuaraNex.BoxTypes.Str;
            // The 50-character limit applies to each of the five label boxes. The fifth box serves
            // the fifth and every later copy.
            this.TxtFirstCopy.MaxChar = 50;

            this.TxtSecondCopy.BoxType = QuaraNex.BoxTypes.Str;
            this.TxtSecondCopy.MaxChar = 50;

            this.TxtThirdCopy.BoxType = QuaraNex.BoxTypes.Str;
            this.TxtThirdCopy.MaxChar = 50;

            this.TxtFourthCopy.BoxType = QuaraNex.BoxTypes.Str;
            this.TxtFourthCopy.MaxChar = 50;

            this.TxtFifthCopyAndAbove.BoxType = QuaraNex.BoxTypes.Str;
            this.TxtFifthCopyAndAbove.MaxChar = 50;
        }

        /// <summary>
        /// Wire up event handlers for common operations.
        /// </summary>
        private void wireEvents()
        {
            // PreviewKeyDown tunnels, so F2 and Escape are seen before the focused text box
            // handles them.
            this.PreviewKeyDown += new KeyEventHandler(this.docCopyType_PreviewKeyDown);
        }

        /// <summary>
        /// Handle keyboard shortcuts:
        /// - F2: Save (invoke SaveCommand)
        /// - Escape: Close form
        /// </summary>
        private void docCopyType_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The '?? false' treats a missing SaveCommand as not executable. F2 is marked handled
            // either way, so it never reaches the focused box.
            if (e.Key == Key.F2)
            {
                // F2: Save/Apply
                if (this.vm.SaveCommand?.CanExecute(null) ?? false)
                {
                    this.vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape: Close form with confirmation
                if (PopupService.Instance.AskYesNo(
                    "Would you like to close the form?",
                    "Confirm"))
                {
                    // Navigate back via NavigationService
                    Presentation.Services.NavigationService.Instance.ClosePage(typeof(DocCopyType));
                }
                // Escape is handled even when the user answers No, so the form stays open and the
                // key goes no further.
                e.Handled = true;
            }
        }
    }
}
