using Controller;
using Constants = Controller.Constants;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Heimdall;
using System.Linq;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Controls;

namespace Presentation.Views
{
    public partial class frmOrgSalePurcDet : Page
    {
        /// <summary>The XAML's ButtonClick handler of its buttons: the clicked button
        /// takes the keyboard focus, so its focus stroke shows.</summary>
        private void BtnFocusStroke(object sender, RoutedEventArgs e) => (sender as UIElement)?.Focus();

        /// <summary>
        /// The view model only requests the list; this page resolves the party name and hosts the
        /// list in the nested popup.
        /// </summary>
        private readonly frmOrgSalePurcDetViewModel _vm;
        public frmOrgSalePurcDetViewModel ViewModel => _vm;

        public frmOrgSalePurcDet()
        {
            InitializeComponent();
            ThemeManager.Attach(this);

            _vm = new frmOrgSalePurcDetViewModel();
            DataContext = _vm;

            // Amount fields follow the company's currency decimal places.
            short currDec = (short)Constants.CompSettings.CurDecimal;
            txtTaxableAmt.MaxDecimal = currDec;
            txtTaxAmt.MaxDecimal = currDec;
            txtSchg.MaxDecimal = currDec;
            _vm.RequestShowVchList += OnRequestShowVchList;

            // Keyboard handling
            PreviewKeyDown += page_PreviewKeyDown;
            Loaded += (s, e) => txtVchNo.Focus();
        }

        /// <summary>
        /// Set while F2 is re-raised on the popup page; if the forwarded event routes back here, it
        /// is ignored rather than forwarded again.
        /// </summary>
        private bool _isForwardingKeyToPopup = false;

        private void page_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Guard against re-entrant handling while a key is forwarded to the popup.
            if (_isForwardingKeyToPopup) return;

            // Handle nested popup keyboard shortcuts first
            if (_vm != null && _vm.IsNestedPopupOpen)
            {
                // With the popup open, Escape closes only the popup, never the page's Cancel.
                if (e.Key == Key.Escape)
                {
                    _vm.CloseNestedPopup();
                    e.Handled = true;
                    return;
                }
                else if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    // Forward F2 key to nested popup content.
                    if (NestedPopupFrame.Content is System.Windows.Controls.Page popupPage)
                    {
                        // The finally block resets the flag even if a popup handler throws;
                        // otherwise this page would ignore every later key.
                        _isForwardingKeyToPopup = true;
                        try
                        {
                            // PreviewKeyDown phase
                            var previewArgs = new System.Windows.Input.KeyEventArgs(
                                e.KeyboardDevice, e.InputSource, e.Timestamp, System.Windows.Input.Key.F2)
                            {
                                RoutedEvent = System.Windows.Input.Keyboard.PreviewKeyDownEvent
                            };
                            // The original F2 is marked handled below, so it is re-raised here:
                            // Preview first, then KeyDown only if unconsumed, in the order WPF
                            // routes keys.
                            popupPage.RaiseEvent(previewArgs);
                            // Bubble KeyDown phase only if popup didn't consume the preview
                            if (!previewArgs.Handled)
                            {
                                var bubbleArgs = new System.Windows.Input.KeyEventArgs(
                                    e.KeyboardDevice, e.InputSource, e.Timestamp, System.Windows.Input.Key.F2)
                                {
                                    RoutedEvent = System.Windows.Input.Keyboard.KeyDownEvent
                                };
                                popupPage.RaiseEvent(bubbleArgs);
                            }
                        }
                        finally
                        {
                            _isForwardingKeyToPopup = false;
                        }
                    }
                    // F2 is consumed even when the frame holds no Page, so the page's OK never
                    // runs behind the popup.
                    e.Handled = true;
                    return;
                }
                // Other keys continue normal routing; this page's shortcuts are skipped.
                return; // Don't handle other keys when popup is open
            }

            // F2: run the OK command
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // F2 is swallowed even when OK cannot execute.
                if (_vm?.OkCommand?.CanExecute(null) == true)
                {
                    _vm.OkCommand.Execute(null);
                }
                e.Handled = true;
            }
            // Escape: run the Cancel command
            else if (e.Key == Key.Escape)
            {
                if (_vm?.CancelCommand?.CanExecute(null) == true)
                {
                    _vm.CancelCommand.Execute(null);
                }
                e.Handled = true;
            }
            // Enter: Move to OK button from the last visible field
            else if (e.Key == Key.Return && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Focus may sit on an element inside a QuaraNex, so its owning QuaraNex is looked
                // up.
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                var focusedBusy = FindQuaraNexAncestor(focusedElement);

                // A missing view model counts as hidden. The last field is SCHG when SGST shows,
                // else the tax amount when amounts show, else the date; Enter elsewhere passes on.
                bool amountsVisible = _vm?.IsAmountsVisible ?? false;
                bool sgstVisible = _vm?.IsSgstVisible ?? false;

                // Enter on the last visible field moves focus to OK
                bool isFinalNumericField =
                    (focusedBusy == txtSchg && sgstVisible) ||
                    (focusedBusy == txtTaxAmt && amountsVisible && !sgstVisible) ||
                    (focusedBusy == txtVchDate && !amountsVisible);

                if (isFinalNumericField)
                {
                    BtnOk.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns the element itself or its nearest QuaraNex ancestor, else null; the logical
        /// parent covers elements without a visual parent.
        /// </summary>
        private static QuaraNex FindQuaraNexAncestor(DependencyObject element)
        {
            while (element != null)
            {
                if (element is QuaraNex bt)
                    return bt;
                element = VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            }
            return null;
        }

        // Constructor with SaleType
        public frmOrgSalePurcDet(string saleType) : this()
        {
            _vm.setSaleType(saleType);
        }

        // Constructor with all parameters
        public frmOrgSalePurcDet(int vchType, long partyCode, int inputMode, DateTime returnDate, string saleType, long vchSeriesCode = 0) : this()
        {
            _vm.setVchType(vchType);
            _vm.setPartyCode(partyCode);
            _vm.setInputMode(inputMode);
            _vm.setReturnDate(returnDate);
            _vm.setSaleType(saleType);
            _vm.setVchSeriesCode(vchSeriesCode);
        }

        /// <summary>
        /// Creates the page for use in a popup with the given parameters.
        /// </summary>
        public static frmOrgSalePurcDet CreateForPopup(int vchType, long partyCode, int inputMode,
            DateTime returnDate, string saleType, long vchSeriesCode = 0)
        {
            return new frmOrgSalePurcDet(vchType, partyCode, inputMode, returnDate, saleType, vchSeriesCode);
        }

        /// <summary>
        /// Handles LostFocus event on vch_no QuaraNex control
        /// Triggers voucher validation when focus is lost
        /// </summary>
        private void txtVchNo_LostFocus(object sender, RoutedEventArgs e)
        {
            // Validate the voucher number when focus is lost
            if (_vm.VchNoLostFocusCommand?.CanExecute(null) == true)
            {
                _vm.VchNoLostFocusCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handles KeyDown event on vch_no QuaraNex control
        /// Triggers voucher validation on Enter key and moves focus to OK button
        /// </summary>
        private void txtVchNo_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Enter equals Key.Return; the page handler leaves Enter on this field unhandled,
            // so it arrives here.
            if (e.Key == Key.Enter)
            {
                // Trigger validation
                if (_vm.VchNoLostFocusCommand?.CanExecute(null) == true)
                {
                    _vm.VchNoLostFocusCommand.Execute(null);
                }
                
                // Move focus to OK button
                BtnOk.Focus();
                e.Handled = true;
            }
        }
        #region Event Handlers

        /// <summary>
        /// Handle request from ViewModel to show voucher list
        /// </summary>
        private void OnRequestShowVchList(long partyCode, int vchType, DateTime returnDate)
        {
            try
            {
                // Get master name from party code
                var masterService = ServiceRegistry.Resolve<IMasterServiceRepository>();
                string masterName = masterService?.getMasterName((int)partyCode) ?? "";
                
                // An empty name, from an unknown party or an unresolved service, stops with a
                // warning and no popup.
                if (string.IsNullOrWhiteSpace(masterName))
                {
                    PopupService.Instance.ShowWarning("Warning", "Party not found.");
                    return;
                }

                // Show ShowLastTran as nested popup
                var showLastTran = new ShowLastTran(masterName, vchType, returnDate, "", _vm.VchNo);
                // Handlers are attached before the popup opens; a selection goes to the view
                // model, and the list's close request closes the popup.
                showLastTran.ViewModel.VoucherSelected += (vchNo, vchCode, vchDate) =>
                {
                    _vm.OnVoucherSelected(vchNo, vchCode, vchDate);
                };
                showLastTran.ViewModel.RequestClose += (sender, args) =>
                {
                    _vm.CloseNestedPopup();
                };
                _vm.OpenNestedPopup(showLastTran, "Select Voucher");
            }
            catch (Exception ex)
            {
                // Failures are shown as an error, not rethrown.
                PopupService.Instance.ShowError("Error", $"Error showing voucher list: {ex.Message}");
            }
        }

        /// <summary>
        /// Closes the nested popup.
        /// </summary>
        private void BtnCloseNestedPopup_Click(object sender, RoutedEventArgs e)
        {
            _vm?.CloseNestedPopup();
        }
        #endregion
    }
}
