/*
 * Sets up a settings form. The constructor puts a view model in DataContext, sets each QuaraNex
 * input box's kind and length limits, binds the dropdown boxes to list collections from the view
 * model, and hooks Escape for back navigation. Numeric and text boxes get only BoxType, MaxChar
 * and, for numbers, MaxDecimal. Dropdowns go through initializeDropdown, which pairs each box with
 * its ListBox. When a list's selection changes, its handler writes the chosen item's text into the
 * paired box and closes that list's popup; the GotFocus and LostFocus handlers have empty bodies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class Config_PRRep3 : Page
    {
        /// <summary>The sales invoice's page settings.</summary>
        public Config_PRRep3() : this(new Config_PRRep3ViewModel())
        {
        }

        /// <summary>
        /// The page settings the view model holds: the sales invoice's, or a report format's.
        /// initializeControls receives the view model read back from DataContext, so the assignment
        /// must come before that call.
        /// </summary>
        public Config_PRRep3(Config_PRRep3ViewModel viewModel)
        {
            // InitializeComponent creates the named controls from the markup, so it must run
            // before initializeControls touches TxtNoOfLinesHeader and the rest, or those fields
            // are still null.
            InitializeComponent();

            // Set DataContext to ViewModel (create instance directly - no DI)
            this.DataContext = viewModel;

            // Cast DataContext to ViewModel
            var vm = (Config_PRRep3ViewModel)this.DataContext;

            // Initialize all controls (TextBox, Popup, UpdateListBox pattern)
            initializeControls(vm);

            // Wire event handlers
            wireEvents();
        }

        /// <summary>
        /// Wire event handlers for form-level events (keyboard navigation)
        /// </summary>
        private void wireEvents()
        {
            // Wire form-level keyboard handler
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        // ========== FORM ACTIVATION & KEYBOARD ==========

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown tunnels from the page downward, so Escape is seen here before the
            // focused box or an open list can act on it; other keys pass through untouched.
            if (e.Key == Key.Escape)
            {
                // The frame is taken from the application's main window; if that window's content
                // is not a Frame, the cast yields null and Escape is left unhandled.
                var frame = System.Windows.Application.Current.MainWindow?.Content as Frame;
                if (frame != null && frame.CanGoBack)
                {
                    frame.GoBack();
                    // Marking the key handled only after a back step stops the bubbling KeyDown
                    // from reaching ordinary handlers; with no history, Escape goes on to the
                    // controls as usual.
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Only the dropdown calls read from vm; the numeric and text boxes are set from constants.
        /// As the inline notes say, BoxType 1 marks a numeric box and 0 a text box, and
        /// initializeDropdown uses 4.
        /// </summary>
        private void initializeControls(Presentation.ViewModels.Config_PRRep3ViewModel vm)
        {
            // ===========================================
            // HEADER SECTION
            // ===========================================

            TxtNoOfLinesHeader.BoxType = 1; // Double/Numeric
            TxtNoOfLinesHeader.MaxChar = 3;
            TxtNoOfLinesHeader.MaxDecimal = 0;

            // ===========================================
            // BODY SECTION
            // ===========================================

            TxtNoOfLinesBody.BoxType = 1; // Double/Numeric
            TxtNoOfLinesBody.MaxChar = 3;
            TxtNoOfLinesBody.MaxDecimal = 0;

            // ===========================================
            // FOOTER SECTION
            // ===========================================

            TxtFooter.BoxType = 1; // Double/Numeric
            TxtFooter.MaxChar = 3;
            TxtFooter.MaxDecimal = 0;

            // Documents per page, lines skipped after a group and maximum item entries are held to
            // two characters, while the three line counts and lines skipped at top allow three.
            TxtNoOfDocsPerPage.BoxType = 1; // Double/Numeric
            TxtNoOfDocsPerPage.MaxChar = 2;
            TxtNoOfDocsPerPage.MaxDecimal = 0;

            TxtLinesToSkipTop.BoxType = 1; // Double/Numeric
            TxtLinesToSkipTop.MaxChar = 3;
            TxtLinesToSkipTop.MaxDecimal = 0;

            TxtLinesToSkipAfterGroup.BoxType = 1; // Double/Numeric
            TxtLinesToSkipAfterGroup.MaxChar = 2;
            TxtLinesToSkipAfterGroup.MaxDecimal = 0;

            TxtMaxItemEntries.BoxType = 1; // Double/Numeric
            TxtMaxItemEntries.MaxChar = 2;
            TxtMaxItemEntries.MaxDecimal = 0;

            // ===========================================
            // TEXTBOXES
            // ===========================================

            TxtSpecifyName.BoxType = 0; // String/TextBox
            TxtSpecifyName.MaxChar = 20;

            TxtFileExtension.BoxType = 0; // String/TextBox
            TxtFileExtension.MaxChar = 10;

            TxtFilePath.BoxType = 0; // String/TextBox
            TxtFilePath.MaxChar = 80;

            // The two password boxes get no MaxChar here, so their length limit is whatever the
            // control defaults to.
            TxtPassword.BoxType = 0; // String/TextBox

            TxtConfirmPassword.BoxType = 0; // String/TextBox

            // ===========================================
            // DROPDOWN CONTROLS - Set BoxType and MaxChar
            // ===========================================

            initializeDropdown(TxtPrintingStyle, LstPrintingStyle, vm.PrintingStyleList, 4);
            // The last argument becomes the box's MaxElmt, so each dropdown carries its own
            // element count, from 2 for the repeat lists to 8 for the action list.
            initializeDropdown(TxtNatureOfFormat, LstNatureOfFormat, vm.NatureOfFormatList, 3);
            initializeDropdown(TxtFileName, LstFileName, vm.FileNameList, 4);
            initializeDropdown(TxtBasisForGrouping, LstBasisForGrouping, vm.BasisForGroupingList, 4);
            initializeDropdown(TxtActionAfterGroup, LstActionAfterGroup, vm.ActionAfterGroupList, 8);
            initializeDropdown(TxtRepeatAfterGroup1, LstRepeatAfterGroup1, vm.RepeatAfterGroup1List, 2);
            initializeDropdown(TxtRepeatAfterGroup2, LstRepeatAfterGroup2, vm.RepeatAfterGroup2List, 2);
            initializeDropdown(TxtPrintSecondFormat, LstPrintSecondFormat, vm.PrintSecondFormatList, 4);
            initializeDropdown(TxtSelectFormatName, LstSelectFormatName, vm.SelectFormatNameList, 4);
        }

        /// <summary>
        /// Initialize dropdown controls (BoxType, MaxChar, MaxElmt, ItemsSource, ListBox binding)
        /// Simple pattern: Just setup controls, ViewModel handles data
        /// </summary>
        private void initializeDropdown(QuaraNex textBox, ListBox listBox, 
            System.Collections.ObjectModel.ObservableCollection<string> itemsSource, int maxElmt)
        {
            // Set ListBox visibility and bind ObservableCollection
            listBox.Visibility = Visibility.Visible;  // Preload hidden fix
            // WPF throws InvalidOperationException when ItemsSource is set on an ItemsControl
            // whose Items collection still holds entries, so any items declared in markup are
            // cleared first.
            listBox.Items.Clear();
            textBox.BoxType = 4;
            // Every dropdown set up here gets MaxChar 40 regardless of its list; maxElmt is the
            // only per-dropdown value.
            textBox.MaxChar = 40;  // Standard dropdown max
            textBox.MaxElmt = maxElmt;  // Element count setting (defaults item[0])
            // Binding the view model's ObservableCollection means later additions or removals
            // there show up in the list without calling this method again.
            listBox.ItemsSource = itemsSource;

            // Use UpdateListBox() instead of .ListBox = listBox to set _bxOption for MaxElmt logic
            textBox.UpdateListBox(listBox);
            textBox.ShowListAtStartup = true;
        }

        // ========== POPUP INTERACTIONS ==========

        private void TxtActionAfterGroup_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtActionAfterGroup_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// SelectionChanged also fires when the selection is cleared, for example when the bound
        /// collection changes, so a null SelectedItem is skipped rather than written. Otherwise the
        /// item's ToString text goes into the box and the popup is then closed.
        /// </summary>
        private void LstActionAfterGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstActionAfterGroup.SelectedItem != null)
            {
                TxtActionAfterGroup.Text = LstActionAfterGroup.SelectedItem.ToString();
                PopupActionAfterGroup.IsOpen = false;
            }
        }

        private void TxtRepeatAfterGroup1_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRepeatAfterGroup1_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Same copy-then-close step as the action list, for the first repeat list; its popup
        /// closes only when an item is actually selected.
        /// </summary>
        private void LstRepeatAfterGroup1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstRepeatAfterGroup1.SelectedItem != null)
            {
                TxtRepeatAfterGroup1.Text = LstRepeatAfterGroup1.SelectedItem.ToString();
                PopupRepeatAfterGroup1.IsOpen = false;
            }
        }

        private void TxtRepeatAfterGroup2_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtRepeatAfterGroup2_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The second repeat list follows the same step with its own box and popup.
        /// </summary>
        private void LstRepeatAfterGroup2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstRepeatAfterGroup2.SelectedItem != null)
            {
                TxtRepeatAfterGroup2.Text = LstRepeatAfterGroup2.SelectedItem.ToString();
                PopupRepeatAfterGroup2.IsOpen = false;
            }
        }

        private void TxtPrintSecondFormat_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtPrintSecondFormat_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The second-format list writes its choice into TxtPrintSecondFormat and closes
        /// PopupPrintSecondFormat.
        /// </summary>
        private void LstPrintSecondFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstPrintSecondFormat.SelectedItem != null)
            {
                TxtPrintSecondFormat.Text = LstPrintSecondFormat.SelectedItem.ToString();
                PopupPrintSecondFormat.IsOpen = false;
            }
        }

        private void TxtNatureOfFormat_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtNatureOfFormat_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Because both steps sit inside the null check, a cleared selection leaves the box text
        /// and the popup as they were.
        /// </summary>
        private void LstNatureOfFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstNatureOfFormat.SelectedItem != null)
            {
                TxtNatureOfFormat.Text = LstNatureOfFormat.SelectedItem.ToString();
                PopupNatureOfFormat.IsOpen = false;
            }
        }

        private void TxtFileName_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtFileName_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The file name box receives the item's string form, not its index in the list.
        /// </summary>
        private void LstFileName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstFileName.SelectedItem != null)
            {
                TxtFileName.Text = LstFileName.SelectedItem.ToString();
                PopupFileName.IsOpen = false;
            }
        }

        private void TxtPrintingStyle_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtPrintingStyle_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The printing style list follows the same copy-then-close step.
        /// </summary>
        private void LstPrintingStyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstPrintingStyle.SelectedItem != null)
            {
                TxtPrintingStyle.Text = LstPrintingStyle.SelectedItem.ToString();
                PopupPrintingStyle.IsOpen = false;
            }
        }

        private void TxtBasisForGrouping_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtBasisForGrouping_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The grouping basis list follows the same copy-then-close step.
        /// </summary>
        private void LstBasisForGrouping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstBasisForGrouping.SelectedItem != null)
            {
                TxtBasisForGrouping.Text = LstBasisForGrouping.SelectedItem.ToString();
                PopupBasisForGrouping.IsOpen = false;
            }
        }

        private void TxtSelectFormatName_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        private void TxtSelectFormatName_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The format name list is the last of these handlers; it writes the selected name into
        /// TxtSelectFormatName and closes PopupSelectFormatName.
        /// </summary>
        private void LstSelectFormatName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LstSelectFormatName.SelectedItem != null)
            {
                TxtSelectFormatName.Text = LstSelectFormatName.SelectedItem.ToString();
                PopupSelectFormatName.IsOpen = false;
            }
        }
    }
}
