/*
 * Sets up a print-settings form bound to a view model, with three pick lists and four whole-number
 * fields. The constructor builds the visuals, binds the view model, hooks Escape handling and then
 * fills the lists, which it can only do after InitializeComponent has created the named controls.
 * Each pick list follows the same cycle. Focusing its text box opens a popup, and leaving the box
 * closes the popup unless the pointer is over it. Choosing an entry writes that entry's text to
 * the view model and closes the popup. Escape leaves the page by going back, or by closing the
 * window when there is no history.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Config_PRRep4 : Page
    {
        private Config_PRRep4ViewModel _viewModel;

        public Config_PRRep4()
        {
            InitializeComponent();
            _viewModel = new Config_PRRep4ViewModel();
            DataContext = _viewModel;

            wireEvents();
            initializeDropdowns();
        }

        // ── PAGE INITIALIZATION ───────────────────────────────────────────────

        private void wireEvents()
        {
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        private void initializeDropdowns()
        {
            // Printing Style dropdown
            LstPrintingStyle.Visibility = Visibility.Visible;
            // Clearing first leaves only the entries added here, whatever the list held before.
            LstPrintingStyle.Items.Clear();
            LstPrintingStyle.Items.Add("Mixed");
            LstPrintingStyle.Items.Add("Courier");
            LstPrintingStyle.Items.Add("Oloron");
            LstPrintingStyle.Items.Add("Tahoma");
            TxtPrintingStyle.BoxType = Controls.QuaraNex.NumType.List;
            // Only this list field gets a character limit; the other two list fields keep whatever
            // QuaraNex has by default.
            TxtPrintingStyle.MaxChar = 14;
            // Called only after the four entries are added, so the list handed to the box is
            // already complete.
            TxtPrintingStyle.UpdateListBox(LstPrintingStyle);
            TxtPrintingStyle.ShowListAtStartup = true;

            // Nature of Format dropdown
            LstNatureOfFormat.Visibility = Visibility.Visible;
            LstNatureOfFormat.Items.Clear();
            LstNatureOfFormat.Items.Add("Print");
            LstNatureOfFormat.Items.Add("Email");
            LstNatureOfFormat.Items.Add("SMS");
            TxtNatureOfFormat.BoxType = Controls.QuaraNex.NumType.List;
            TxtNatureOfFormat.UpdateListBox(LstNatureOfFormat);
            TxtNatureOfFormat.ShowListAtStartup = true;

            // Paper Size dropdown
            LstPaperSize.Visibility = Visibility.Visible;
            LstPaperSize.Items.Clear();
            LstPaperSize.Items.Add("A4");
            LstPaperSize.Items.Add("Envelope");
            TxtPaperSize.BoxType = Controls.QuaraNex.NumType.List;
            TxtPaperSize.UpdateListBox(LstPaperSize);
            TxtPaperSize.ShowListAtStartup = true;

            // Set maximum lengths
            TxtNoOfLabelsInOneRow.BoxType = Controls.QuaraNex.NumType.Numeric;
            // Labels per row gets a limit of 1 and no decimals; the other three numeric fields
            // below take a limit of 2, also with no decimals.
            TxtNoOfLabelsInOneRow.MaxChar = 1;
            TxtNoOfLabelsInOneRow.MaxDecimal = 0;

            TxtSpaceBetweenLabelsChar.BoxType = Controls.QuaraNex.NumType.Numeric;
            TxtSpaceBetweenLabelsChar.MaxChar = 2;
            TxtSpaceBetweenLabelsChar.MaxDecimal = 0;

            TxtNoOfLabelsInOneSheet.BoxType = Controls.QuaraNex.NumType.Numeric;
            TxtNoOfLabelsInOneSheet.MaxChar = 2;
            TxtNoOfLabelsInOneSheet.MaxDecimal = 0;

            TxtSpaceBetweenLabelsLines.BoxType = Controls.QuaraNex.NumType.Numeric;
            TxtSpaceBetweenLabelsLines.MaxChar = 2;
            TxtSpaceBetweenLabelsLines.MaxDecimal = 0;
        }

        // ── KEYBOARD HANDLING ─────────────────────────────────────────────────

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    // This is the navigation service hosting the page; it is null when the page is
                    // not inside a frame or navigation window.
                    var navService = NavigationService.GetNavigationService(this);
                    if (navService != null && navService.CanGoBack)
                    {
                        navService.GoBack();
                    }
                    else
                    {
                        // With no history to return to, the window holding the page is closed
                        // instead; if no window is found, nothing happens.
                        var window = Window.GetWindow(this);
                        window?.Close();
                    }
                    // Escape is consumed in both cases, while every other key passes through
                    // untouched.
                    e.Handled = true;
                    break;
            }
        }

        // ── PRINTING STYLE DROPDOWN ───────────────────────────────────────────

        private void TxtPrintingStyle_GotFocus(object sender, RoutedEventArgs e)
        {
            // Opening on focus shows the four styles as soon as the box is entered, whether by Tab
            // or by click.
            PopupPrintingStyle.IsOpen = true;
        }

        private void TxtPrintingStyle_LostFocus(object sender, RoutedEventArgs e)
        {
            // A click in the list moves focus out of the text box, and the IsMouseOver check keeps
            // the popup open long enough for that click to select an item.
            if (!PopupPrintingStyle.IsMouseOver)
            {
                PopupPrintingStyle.IsOpen = false;
            }
        }

        private void LstPrintingStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, so that case writes nothing and
            // leaves the popup as it is. Picking Tahoma, for example, sets PrintingStyle to
            // "Tahoma" and closes the popup.
            if (LstPrintingStyle.SelectedItem != null)
            {
                _viewModel.PrintingStyle = LstPrintingStyle.SelectedItem.ToString();
                PopupPrintingStyle.IsOpen = false;
            }
        }

        // ── NATURE OF FORMAT DROPDOWN ─────────────────────────────────────────

        private void TxtNatureOfFormat_GotFocus(object sender, RoutedEventArgs e)
        {
            // This is the same open-on-focus behaviour as the printing style list, here for Print,
            // Email and SMS.
            PopupNatureOfFormat.IsOpen = true;
        }

        private void TxtNatureOfFormat_LostFocus(object sender, RoutedEventArgs e)
        {
            // The same mouse check as for printing style keeps a click on an entry from being
            // lost.
            if (!PopupNatureOfFormat.IsMouseOver)
            {
                PopupNatureOfFormat.IsOpen = false;
            }
        }

        private void LstNatureOfFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstNatureOfFormat.SelectedItem != null)
            {
                // The chosen entry's text, such as "Email", is stored as NatureOfFormat.
                _viewModel.NatureOfFormat = LstNatureOfFormat.SelectedItem.ToString();
                PopupNatureOfFormat.IsOpen = false;
            }
        }

        // ── PAPER SIZE DROPDOWN ───────────────────────────────────────────────

        private void TxtPaperSize_GotFocus(object sender, RoutedEventArgs e)
        {
            // Paper size follows the same cycle, with A4 and Envelope as the choices.
            PopupPaperSize.IsOpen = true;
        }

        private void TxtPaperSize_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!PopupPaperSize.IsMouseOver)
            {
                PopupPaperSize.IsOpen = false;
            }
        }

        private void LstPaperSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstPaperSize.SelectedItem != null)
            {
                // Picking Envelope stores "Envelope" in PaperSize, and then the popup closes.
                _viewModel.PaperSize = LstPaperSize.SelectedItem.ToString();
                PopupPaperSize.IsOpen = false;
            }
        }
    }
}
