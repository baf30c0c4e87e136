/*
 * Lets the user pick masters from a browse list into the view model. The public constructor wires
 * a fixed account setup. The private constructor derives the record type, name length and labels
 * from masterType, then loads any existing selections. Typing text that equals the list's selected
 * item adds it through AddAccount and clears the box. The popup follows the box's focus.
 */
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmSelectMaster1 : Page
    {
        frmSelectMaster1ViewModel viewModel;

        public frmSelectMaster1()
        {
            InitializeComponent();
            viewModel = new frmSelectMaster1ViewModel();
            DataContext = viewModel;
            // The saved flag is ignored, so both a saved and an unsaved close go back.
            viewModel.RequestClose += (s, saved) => Presentation.Services.NavigationService.Instance.GoBack();
            initializeControls();
        }

        /// <summary>
        /// The view model must exist before the control setup, because the binding uses it as its
        /// Source. Existing selections are applied last, after the controls are wired.
        /// </summary>
        private frmSelectMaster1(int masterType, List<long> existingCodes)
        {
            InitializeComponent();
            viewModel = new frmSelectMaster1ViewModel(masterType);
            DataContext = viewModel;
            viewModel.RequestClose += (s, saved) => Presentation.Services.NavigationService.Instance.GoBack();
            initializeControlsForMasterType(masterType);
            setLabelsForMasterType(masterType);
            viewModel.setExistingSelections(existingCodes);
        }

        /// <summary>
        /// Displays the select master window with a list of selected masters.
        /// </summary>
        public static void showSelectedMasters(int masterType, List<long> selectedCodes)
        {
            // Forwards the arguments, plus a fixed 0, to CommonFunctions.GetSelectedMasters. No
            // instance of this page is built here.
            CommonFunctions.GetSelectedMasters(masterType, 0, selectedCodes);
        }

        private void initializeControls()
        {
            // Event handlers are attached only after the dropdown and the binding have been set
            // up.
            initializeSelectAccountDropdown();

            txtSelectAccount.MyTextChanged += txtSelectAccount_TextChanged;
            txtSelectAccount.MyGotFocus += txtSelectAccount_GotFocus;
            txtSelectAccount.MyLostFocus += txtSelectAccount_LostFocus;
        }

        private void initializeSelectAccountDropdown()
        {
            // The fixed RecType 1 and MaxChar 40 equal what getH1RecType and getNameLength return
            // for masterType 2.
            lstSelectAccounts.Visibility = Visibility.Visible;

            txtSelectAccount.BoxType = 5;
            txtSelectAccount.MaxChar = 40;
            txtSelectAccount.MaxElmt = 100;
            txtSelectAccount.ShowListAtStartup = true;

            // Initialize browse data
            var browse = new CBrHelp1();
            browse.MaxElmt = 100;
            browse.ShowAllMasters = false;
            browse.RecType = 1;
            // RecType is set on both the browse object and the box so that the two agree.
            txtSelectAccount.RecType = 1;
            txtSelectAccount.MasterType = MasterConstants.ACC_MAST; // Account Master Type
            txtSelectAccount.UpdateBrowse(browse, false);
            txtSelectAccount.UpdateListBox(lstSelectAccounts);

            // The PropertyChanged trigger pushes every keystroke into SelectAccountText instead of
            // waiting for focus to be lost.
            var binding = new Binding("SelectAccountText")
            {
                Source = viewModel,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            txtSelectAccount.SetBinding(QuaraNex.TextProperty, binding);
        }

        private void initializeControlsForMasterType(int masterType)
        {
            lstSelectAccounts.Visibility = Visibility.Visible;

            // For example, masterType 19 gives recType 15 and maxChar 40. An unlisted value such
            // as 7 falls back to recType 1.
            var recType = getH1RecType(masterType);
            var maxChar = getNameLength(masterType);

            txtSelectAccount.BoxType = 5;
            txtSelectAccount.MaxChar = maxChar;
            txtSelectAccount.MaxElmt = 100;
            txtSelectAccount.ShowListAtStartup = true;

            // Initialize browse data
            var browse = new CBrHelp1();
            browse.MaxElmt = 100;
            browse.ShowAllMasters = false;
            browse.RecType = recType;
            txtSelectAccount.RecType = recType;
            txtSelectAccount.MasterType = masterType;
            txtSelectAccount.UpdateBrowse(browse, false);
            txtSelectAccount.UpdateListBox(lstSelectAccounts);

            var binding = new Binding("SelectAccountText")
            {
                Source = viewModel,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            txtSelectAccount.SetBinding(QuaraNex.TextProperty, binding);

            // Handlers are attached here because this path does not call initializeControls.
            txtSelectAccount.MyTextChanged += txtSelectAccount_TextChanged;
            txtSelectAccount.MyGotFocus += txtSelectAccount_GotFocus;
            txtSelectAccount.MyLostFocus += txtSelectAccount_LostFocus;
        }

        private void setLabelsForMasterType(int masterType)
        {
            // An unlisted masterType leaves both labels as the markup defines them.
            switch (masterType)
            {
                case 2: // Account Master
                    lblSelectLabel.Text = "Select Accounts";
                    lblSelectedLabel.Text = "Selected Accounts";
                    break;
                case 6: // Item Master
                    lblSelectLabel.Text = "Select Items";
                    lblSelectedLabel.Text = "Selected Items";
                    break;
                case 19: // Broker Master
                    lblSelectLabel.Text = "Select Brokers";
                    lblSelectedLabel.Text = "Selected Brokers";
                    break;
                case 1: // Account Group Master
                    lblSelectLabel.Text = "Select Account Groups";
                    lblSelectedLabel.Text = "Selected Account Groups";
                    break;
                default:
                    break;
            }
        }

        private void txtSelectAccount_GotFocus(object sender, EventArgs e)
        {
            PopupSelectAccount.IsOpen = true;
        }

        private void txtSelectAccount_LostFocus(object sender, EventArgs e)
        {
            PopupSelectAccount.IsOpen = false;
        }

        private void txtSelectAccount_TextChanged(object sender, EventArgs e)
        {
            // Text made only of whitespace trims to empty and is ignored.
            var text = txtSelectAccount.Text?.Trim();
            if (!string.IsNullOrEmpty(text))
            {
                // Check if the selected item matches the text
                if (lstSelectAccounts.SelectedItem != null)
                {
                    var selectedItem = lstSelectAccounts.SelectedItem.ToString();
                    // The comparison is exact and case-sensitive against the selected item's
                    // ToString: "Cash " trims to "Cash" and matches an item "Cash", but "cash"
                    // does not. If clearing the box raises this handler again, the empty text
                    // fails the check above, so nothing is added twice.
                    if (text == selectedItem)
                    {
                        // Add the account to the list
                        viewModel.AddAccount(text);
                        // Clear the text box for next entry
                        txtSelectAccount.Text = "";
                        PopupSelectAccount.IsOpen = false;
                    }
                }
            }
        }

        private static int getH1RecType(int masterType)
        {
            switch (masterType)
            {
                case 2: return 1; // AC_MNEMONIC
                case 6: return 3; // IT_MNEMONIC
                case 19: return 15; // BR_MNEMONIC
                case 1: return 2; // AG_MNEMONIC
                // An unlisted master type falls back to the account master's value, 1.
                default: return 1;
            }
        }

        private static int getNameLength(int masterType)
        {
            // Every branch returns 40, so the length is the same for all master types.
            switch (masterType)
            {
                case 2: return 40;
                case 6: return 40;
                case 19: return 40;
                case 1: return 40;
                default: return 40;
            }
        }

        private static string getMasterWindowTitle(int masterType)
        {
            switch (masterType)
            {
                case 2: return "List of Accounts";
                case 6: return "List of Items";
                case 19: return "List of Brokers";
                case 1: return "List of Account Groups";
                // Any master type without its own case gets the generic title.
                default: return "Select Masters";
            }
        }
    }
}
