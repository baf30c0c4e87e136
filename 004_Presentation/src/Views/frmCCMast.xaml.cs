/*
 * Hosts the page for creating or viewing a cost-centre master and lets the user back out when
 * rights are missing. The constructor checks create rights for mode 1 and view rights for mode 2;
 * on refusal it returns before the view model exists, so `_vm` stays null and every later handler
 * checks for null first. Otherwise it builds the view model and turns its close and focus requests
 * into navigation and focus calls. It then sets up the text boxes, whose validation is passed to
 * the view model. Escape and F5 are handled at page level, and an open popup takes priority for
 * Escape.
 */
using Domain.Users.Policies;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.Views
{
    public partial class frmCCMast : Page
    {
        /// <summary>
        /// Assigned only once rights pass; null when the constructor bailed out early.
        /// </summary>
        private readonly frmCCMastViewModel _vm;

        public frmCCMast(int mode, string name = "")
        {
            InitializeComponent();

            ThemeManager.Attach(this);

            // The policy call returns a delegate that is invoked here; modes other than 1 and 2
            // skip both rights checks.
            if (mode == 1 && !MasterPolicy.canCreate(4)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to create this master.");

                // Going back is queued at Background priority so it runs after this constructor
                // returns, not while the page is still being created.
                Dispatcher.BeginInvoke(
                    new Action(() => { Presentation.Services.NavigationService.Instance.GoBack(); }),
                    System.Windows.Threading.DispatcherPriority.Background);
                return;
            }

            if (mode == 2 && !MasterPolicy.canView(4)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You don't have rights to view this master.");

                Dispatcher.BeginInvoke(
                    new Action(() => { Presentation.Services.NavigationService.Instance.GoBack(); }),
                    System.Windows.Threading.DispatcherPriority.Background);
                return;
            }

            _vm = new frmCCMastViewModel(mode, name);
            DataContext = _vm;

            // Any close request from the view model simply pops this page off the navigation
            // stack.
            _vm.RequestClose += (s, e) =>
            {
                Presentation.Services.NavigationService.Instance.GoBack();
            };

            // Focus is queued at Input priority so it runs after pending layout and binding work
            // at higher priorities, which could otherwise undo it.
            _vm.RequestFocusName += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtName.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };

            _vm.RequestFocusGroup += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtGroup.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };

            // Must run after `_vm` is assigned, because it reads `CanChangeOpBal` and the
            // opening-balance values from it.
            initializeControls();

            Loaded += (s, e) =>
            {
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtName.Focus();
                }), System.Windows.Threading.DispatcherPriority.Input);
            };

            PreviewKeyDown += Page_PreviewKeyDown;
            KeyDown += Page_KeyDown;

            Unloaded += (s, e) =>
            {
                // Leaving the page flags the view model to suppress validation, matching what the
                // Esc path does before going back.
                if (_vm != null) _vm.SuppressValidation = true;
            };
        }

        /// <summary>
        /// Default parameterless constructor
        /// </summary>
        public frmCCMast() : this(1, "")
        {
        }

        /// <summary>
        /// This routine initialises the controls of the form
        /// </summary>
        private void initializeControls()
        {
            TxtName.BoxType = QuaraNex.Types.txtbox;
            TxtName.MaxChar = 40;
            // `e.IsValid` is only written when a view model exists; otherwise the event's own
            // default is left in place.
            TxtName.ValidateEntry += (s, e) =>
            {
                if (_vm != null) e.IsValid = _vm.validateName();
            };

            TxtAlias.BoxType = QuaraNex.Types.txtbox;
            TxtAlias.MaxChar = 40;
            TxtAlias.ValidateEntry += (s, e) =>
            {
                if (_vm != null) e.IsValid = _vm.validateAlias();
            };

            TxtGroup.ValidateEntry += (s, e) =>
            {
                if (_vm != null) e.IsValid = _vm.validateGroup(true, true);
            };

            // When the opening balance is locked, the amount and the Dr/Cr field are both frozen
            // with the same message, and their text is forced to the view model's values, with
            // null shown as empty.
            if (_vm != null && !_vm.CanChangeOpBal)
            {
                TxtOpBal.CanBeChanged = false;
                TxtOpBal.CantChangeMsg = _vm.OpBalCantChangeMsg;
                TxtDrCr.CanBeChanged = false;
                TxtDrCr.CantChangeMsg = _vm.OpBalCantChangeMsg;
                TxtOpBal.ForceText(_vm.OpBal ?? "");
                TxtDrCr.ForceText(_vm.DrCr ?? "");
            }

            initializeParentGroupDropdown();
        }

        /// <summary>
        /// This routine initialises the group dropdown
        /// </summary>
        private void initializeParentGroupDropdown()
        {
            try
            {
                CBrHelp1 cBrHelp1 = new CBrHelp1 { 
                    MaxElmt = 9, 
                    ShowAllMasters = false, 
                    ShowAllMastForUser = true, 
                    RecType = 6 
                };
                // Turns the group box into an autocomplete over group masters, with `LstGroup` as
                // its suggestion list shown on first entry.
                TxtGroup.BoxType = QuaraNex.Types.Autocomplete;
                TxtGroup.MaxChar = 40;
                TxtGroup.MasterType = MasterConstants.CCGRP_MAST;
                TxtGroup.UpdateBrowse(cBrHelp1, false);
                TxtGroup.UpdateListBox(LstGroup);
                TxtGroup.ShowListAtStartup = true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // If setting up the browse list throws a COM error, the group box falls back to
                // plain text with the same 40-character limit and no suggestion list.
                TxtGroup.BoxType = QuaraNex.Types.txtbox;
                TxtGroup.MaxChar = 40;
            }
        }

        private void BtnClosePopup_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // If we hosted an FrmCCAccOpBals, gently close it.
            if (PopupFrame.Content is FrmCCAccOpBals op)
            {
                // Returns right after, so the view model's own `ClosePopup` is not called for this
                // popup.
                op.ViewModel?.Quit();
                return;
            }

            _vm?.ClosePopup();
        }

        private void TxtGroup_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void TxtGroup_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void Page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // PreviewKeyDown tunnels before the popup sees the key, so Esc is let through here and
            // any Esc the popup leaves unhandled reaches Page_KeyDown.
            if (e.Key == Key.Escape)
            {
                // While a popup shows in the overlay, Esc is left to it (the optional fields close
                // themselves); one it leaves unhandled closes the popup in Page_KeyDown.
                if (_vm != null && _vm.IsPopupOpen) return;
                // Validation is suppressed before going back so leaving by Esc does not validate
                // the half-entered fields.
                if (_vm != null) _vm.SuppressValidation = true;
                Presentation.Services.NavigationService.Instance.GoBack();
                e.Handled = true;
            }

            else if (e.Key == Key.F5 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Only a bare F5 opens the cost-centre listing; F5 with Shift, Ctrl or Alt is
                // ignored here.
                Presentation.Services.NavigationService.Instance.NavigateTo(new FrmMastListing(MasterConstants.CC_MAST));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Esc that the open popup did not take closes it as its X does, which ends the popup's wait;
        /// the cost centre being typed stays on the page.
        /// </summary>
        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // Acts only on Escape while a popup is open; all other keys pass through untouched.
            if (e.Key != Key.Escape || _vm == null || !_vm.IsPopupOpen) return;
            BtnClosePopup_Click(sender, e);
            e.Handled = true;
        }
    }
}
