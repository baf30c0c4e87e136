/*
 * Hosts the short master entry page. The constructor first checks the user's rights for the
 * requested input mode; if they are missing, it shows an error and queues back-navigation.
 * Otherwise it builds and binds the view model and wires the name and code boxes, the view model's
 * validation and close requests, and the keyboard shortcuts. Name and code validation is skipped
 * while the page is loading, closing or being escaped, or while a navigation control or button is
 * being clicked, so leaving a field that way is not blocked. The transporter ID check runs local
 * rules first, then a validation service call, and stores the returned details in the view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using Controller.Constants;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmShortMaster.xaml
    /// </summary>
    public partial class FrmShortMaster : Page
    {
        /// <summary>
        /// Created only after the rights check passes; when the constructor returns early it stays
        /// null and no handlers are wired.
        /// </summary>
        private FrmShortMasterViewModel vm;
        /// <summary>
        /// Set when Escape is pressed, before the page is left, so focus changes caused by leaving
        /// do not trigger validation.
        /// </summary>
        private bool _isEscaping = false;
        /// <summary>
        /// Set when the view model asks to close; like _isEscaping, it turns both validators into a
        /// pass.
        /// </summary>
        private bool _isClosing = false;

        /// <summary>
        /// Used when the page is created without arguments; the fixed values go unchanged to the
        /// main constructor and on to the view model.
        /// </summary>
        public FrmShortMaster() : this(55, 0, 1, 0)
        {
        }

        private readonly Controller.Services.TransporterValidationService _transporterValidationService = new Controller.Services.TransporterValidationService();
        /// <summary>
        /// True until the first ApplicationIdle pass after Loaded; while set, name validation
        /// always passes, but code validation does not check it.
        /// </summary>
        private bool _isInitializing = true;

        public FrmShortMaster(short masterType, int recType, int inputMode, long code = 0)
        {
            InitializeComponent();
            Presentation.Services.ThemeManager.Attach(this);

            // Allow the special "Export All" RecType (33) to bypass normal rights checks
            bool _isExportAll = (masterType == 0 && recType == 33);

            // Ensure user has rights to use this master based on InputMode
            if (inputMode == INPUT_MODE.CREATE && !_isExportAll && !Domain.Users.Policies.MasterPolicy.canCreate(masterType)())
            {
                // The policy call returns a function that is invoked at once. Going back is queued
                // at Background priority because the page is not yet hosted while its constructor
                // runs, so Page.NavigationService is null at that point.
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to create this master.");
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    NavigationService?.GoBack();
                }), System.Windows.Threading.DispatcherPriority.Background);
                return;
            }
            else if (inputMode == INPUT_MODE.MODIFY && !_isExportAll && !Domain.Users.Policies.MasterPolicy.canView(masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to view this master.");
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    NavigationService?.GoBack();
                }), System.Windows.Threading.DispatcherPriority.Background);
                return;
            }

            vm = new FrmShortMasterViewModel(masterType, recType, inputMode, code);
            DataContext = vm;
            
            CommonFunctions.AttachGSTINInputFilter(TxtTransporterID);

            // The full and compact layouts have separate name and code boxes; both pairs share the
            // same two validators, so either layout validates the same way.
            TxtName.ValidateEntry += txtName_ValidateEntry;
            TxtCode.ValidateEntry += txtCode_ValidateEntry;
            TxtNameCompact.ValidateEntry += txtName_ValidateEntry;
            TxtCodeCompact.ValidateEntry += txtCode_ValidateEntry;

            // Lets the view model start the same transporter check as the button; the handler
            // ignores its sender and arguments, so nulls are passed.
            vm.RequestValidation += () => cmdValidate_Click(null, null);
            // Sets _isClosing first so validations fired while the page goes away pass; in popup
            // mode no navigation is done here.
            vm.CloseRequested += (s, e) => 
            { 
                _isClosing = true;
                if (!vm.IsPopupMode)
                    Presentation.Services.NavigationService.Instance.GoBack(); 
            };

            PreviewKeyDown += FrmShortMaster_PreviewKeyDown;
            Loaded += (s, e) =>
            {
                Focusable = true;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Focus is set at Input priority, after layout, choosing the name box of
                    // whichever layout is shown.
                    if (vm.IsCompactLayout) TxtNameCompact.Focus();
                    else TxtName.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);

                // Allow validation after a short delay and intialization
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // ApplicationIdle runs after Input-priority work, so the focus move above and
                    // anything it triggers happen while _isInitializing is still true.
                    _isInitializing = false;
                }), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            };
        }

        private void txtName_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // Setting IsValid to true lets focus leave without running name validation; for
            // example, clicking a SideBar item while this box has focus is matched in
            // isNavigationBypass and passes.
            if (_isInitializing || _isClosing || _isEscaping || isNavigationBypass())
            {
                e.IsValid = true;
                return;
            }
            e.IsValid = vm.validateName();
        }

        private void txtCode_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // Same bypasses as the name box except initialization, so the code is checked even
            // while the page is loading.
            if (_isClosing || _isEscaping || isNavigationBypass())
            {
                e.IsValid = true;
                return;
            }
            e.IsValid = vm.validateCode();
        }

        private void cmdValidate_Click(object sender, RoutedEventArgs e)
        {
            // Filled through ref by the expiry check below and shown only when that check returns
            // true.
            string msg = "";
            if (Controller.Constants.GlobalVars.DEMO_COPY)
            {
                ShowSorryMsg("This feature can not be used in DEMO mode.", "Can't proceed !!");
                return;
            }
            if (Controller.Helpers.CommonFnc.BLSExpired4BasicOnwardEditionInGSTIndia(ref msg))
            {
                ShowSorryMsg(msg, "Can't proceed !!");
                return;
            }

            // Checks run in order: demo mode, edition expiry, blank ID, local format rules, and
            // only then the service call.
            if (string.IsNullOrWhiteSpace(vm.TransporterID))
            {
                ShowSorryMsg("Transporter ID/GSTIN cannot be blank", "Error!");
                return;
            }

            string finalErrorMessage;
            if (vm.isValidTransporterID(vm.TransporterID, out finalErrorMessage) == false)
            {
                ShowSorryMsg(finalErrorMessage, "Error!");
                TxtTransporterID.Focus();
                return;
            }

            // The wait cursor is cleared in finally, so an exception from the service still
            // restores the cursor before it propagates.
            Mouse.OverrideCursor = Cursors.Wait;
            Controller.DTOs.TransporterValidationResult result;
            try
            {
                result = _transporterValidationService.ValidateTransporterID(vm.TransporterID.Trim());
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }

            // These results clear any earlier transporter details; a reason is shown only when the
            // service returned one, otherwise the check ends without a message.
            if (result.DoNotShowGWSErr || result.ErrorCode == "5")
            {
                vm.TransporterDet = null;
                if (!string.IsNullOrWhiteSpace(result.ErrorMessage))
                {
                    ShowSorryMsg("Transporter ID/GSTIN could not be validated." + Environment.NewLine + Environment.NewLine +
                                 "Reason: " + result.ErrorMessage, "Transporter ID Validate !!");
                }
                return;
            }

            // Details are stored whenever the result gets past the branch above, even when Success
            // is false.
            vm.TransporterDet = result.TransporterDetails;

            if (result.Success)
            {
                PopupService.Instance.ShowSuccess("Success", result.ValidationInfoMessage);
                return;
            }

            ShowSorryMsg("The Transporter ID/GSTIN could not be validated because the entered Transporter ID/GSTIN is invalid or unavailable. Please verify the Transporter ID/GSTIN and try again.", "Alert !");
        }

        private void ShowSorryMsg(string msg, string title)
        {
            PopupService.Instance.ShowWarning(title, msg);
        }

        private bool isNavigationBypass()
        {
            // Only a held left button counts, meaning a click is in progress; focus moves made
            // with the keyboard never bypass validation.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // Walks up the visual tree from the element under the pointer, so a click on text
                // or an icon inside a button is matched through its ancestor.
                var hit = Mouse.DirectlyOver as DependencyObject;
                while (hit != null)
                {
                    if (hit is Presentation.Controls.TopBarMenuMaster || hit is TopBar || 
                        hit is SideBar || hit is Controls.WindowControlButtons ||
                        hit is Button || hit is Presentation.Controls.ButtonControl)
                        return true;
                    hit = VisualTreeHelper.GetParent(hit);
                }
            }
            return false;
        }

        private void FrmShortMaster_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // F2 saves only when the command allows it, but the key is marked handled either
                // way.
                if (vm.SaveCommand.CanExecute(null))
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Set before closing so that LostFocus validation triggered by leaving the page
                // passes.
                _isEscaping = true;
                if (vm.IsPopupMode)
                    vm.RequestClose();
                else
                    Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }
            else if (e.Key == Key.PageUp && Keyboard.Modifiers == ModifierKeys.None)
            {
                // PageUp and PageDown with no modifier step to the previous or next record; when
                // the command is null the key is still consumed.
                vm.PrevCommand?.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.PageDown && Keyboard.Modifiers == ModifierKeys.None)
            {
                vm.NextCommand?.Execute(null);
                e.Handled = true;
            }
        }
    }
}
