/*
 * Code-behind for a WPF page that edits VAT/GST settings, with a VatGstViewModel as its
 * DataContext. Every constructor chains into the bool constructor, which builds the view model,
 * fills the dropdown and browse lists, and sets the starting focus when the page loads. The
 * branch-edit constructor and branch-user mode lock fields through Dispatcher callbacks at
 * Background priority, so those settings are applied after construction. GSTIN and PAN are
 * validated when the user leaves the field or presses Enter. Escape closes the overlay or
 * navigates back.
 */
using Controller.DTOs;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class CreateVATGSTPage : Page
    {
        /// <summary>
        /// Created in the bool constructor, which every other constructor chains to, so it is
        /// non-null before the branch constructor uses it.
        /// </summary>
        private VatGstViewModel vm;
        /// <summary>
        /// True only while the Enter handler is validating, so a ValidateEntry raised by moving
        /// focus to TxtDealerType does not validate a second time.
        /// </summary>
        private bool _validatingGSTINInKeyDown;
        /// <summary>
        /// Trimmed GSTIN from the last blur validation. If the text is unchanged when the field is
        /// left again, ValidateEntry skips the view model call.
        /// </summary>
        private string _lastValidatedGstin;
        private bool _lastGstinResult;
        /// <summary>
        /// Read by the Loaded handler to decide which control gets the first focus.
        /// </summary>
        private readonly bool _focusPan;

        // ── Open modes ─────────────────────────────────────────────────────

        public CreateVATGSTPage() : this(false) { }

        /// <summary>
        /// Raised only through the relay in the branch constructor, whenever the view model raises
        /// its own BranchConfigDone.
        /// </summary>
        public event Action<BranchDTO> BranchConfigDone;

        /// <summary>
        /// Chains to this(false) first so vm exists, then subscribes the relay and loads the branch
        /// before the locks are queued.
        /// </summary>
        public CreateVATGSTPage(BranchDTO branchDet) : this(false)
        {
            vm.BranchConfigDone += dto => BranchConfigDone?.Invoke(dto);
            vm.SetBranchData(branchDet);

            // In edit mode the tax type is locked — suppress the dropdown.
            PopupEnableReport.Opened += (s, e) => PopupEnableReport.IsOpen = false;

            // Ensure locked flags are set AFTER InitializeComponent on the Loaded Dispatcher
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs after the Background actions queued by the chained constructor. Setting
                // ShowListAtStartup to false here overrides the true value set in
                // InitializeControls.
                TxtEnableReport.CanBeChanged  = false;
                TxtEnableReport.CantChangeMsg = "Can not change Tax Type.";
                TxtEnableReport.ShowListAtStartup = false;

                TxtBranchName.CanBeChanged  = false;
                TxtBranchName.CantChangeMsg = "You can not edit branch name here.";

                // Queued at Background priority, which WPF ranks below Loaded, so this focus call
                // is not the one the Loaded handler makes.
                TxtBranchName.Focus();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // ── Normal (user-mode) constructor ─────────────────────────────────

        public CreateVATGSTPage(bool focusPan)
        {
            // Stored before InitializeComponent because the Loaded handler closure reads it later.
            _focusPan = focusPan;  // store for Loaded handler
            InitializeComponent();
            // Popup content is hosted outside the page's visual tree, so each popup card and list
            // is attached separately from the page.
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopupEnableReportCard);
            ThemeManager.Attach(LstEnableReport);
            ThemeManager.Attach(PopupDealerTypeCard);
            ThemeManager.Attach(LstDealerType);
            ThemeManager.Attach(PopupTaxCategoryCard);
            ThemeManager.Attach(LstTaxCategory);
            ThemeManager.Attach(PopupFillingCard);
            ThemeManager.Attach(LstFilling);

            // DataContext must be set before InitializeControls, which reads the option
            // collections from vm.
            vm = new VatGstViewModel();
            DataContext = vm;
            // BusyPG is driven entirely by view model events, so the view model never touches the
            // control.
            vm.StartProgressRequested += (TimeSpan duration) => BusyPG.Start(duration);
            vm.CompleteProgressRequested += () => BusyPG.Complete();

            InitializeControls();
            CommonFunctions.AttachGSTINInputFilter(TxtGstin);
            CommonFunctions.AttachPANInputFilter(TxtPan);

            vm.RequestClose += ViewModel_RequestClose;

            // UserPolicy methods return delegates, hence the double call. The password is locked
            // only for an initialized session where users exist and the current user is not a
            // super user.
            if (UserSession.isInitialized && !UserPolicy.isNoUserExists()() && !UserPolicy.isSuperUser()())
            {
                // Ensure locked fields are set after InitializeComponent
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtGstPortalPassword.CanBeChanged  = false;
                    TxtGstPortalPassword.CantChangeMsg = "Password can be changed by super user only.";
                }), System.Windows.Threading.DispatcherPriority.Background);
            }

            // Multi-branch user (not admin): suppress PopupEnableReport completely and lock the field
            if (vm.IsBranchUserMode)
            {
                // Same suppression as edit mode: any attempt to open the popup is undone at once.
                PopupEnableReport.Opened += (s, e) => PopupEnableReport.IsOpen = false;
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtEnableReport.CanBeChanged  = false;
                    TxtEnableReport.CantChangeMsg = "Can not change Tax Type.";
                    TxtEnableReport.ShowListAtStartup = false;
                }), System.Windows.Threading.DispatcherPriority.Background);
            }

            // Handles the initial focus: PAN when requested, the tax type in branch-user mode,
            // otherwise the enable toggle.
            Loaded += (s, e) =>
            {
                // ApplyTemplate builds the expander's template so its ToggleButton exists to be
                // found and given tab index 25.
                ShowMoreExpander.ApplyTemplate();
                var toggle = FindVisualChild<ToggleButton>(ShowMoreExpander);
                if (toggle != null)
                    KeyboardNavigation.SetTabIndex(toggle, 25);

                if (_focusPan)
                {
                    // The expander is opened and laid out first so TxtPan is realized. Focus is
                    // then deferred at Loaded priority so it lands after the layout pass.
                    ShowMoreExpander.IsExpanded = true;
                    ShowMoreExpander.UpdateLayout();
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        TxtPan.BringIntoView();
                        TxtPan.Focus();
                        System.Windows.Input.Keyboard.Focus(TxtPan);
                    }), System.Windows.Threading.DispatcherPriority.Loaded);
                }
                else if (vm.IsBranchUserMode)
                {
                    TxtEnableReport.Focus();
                }
                else
                {
                    TglEnable.Focus();
                }
            };
        }

        /// <summary>
        /// Navigates back only when history allows it. Otherwise the close request does nothing.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (Presentation.Services.NavigationService.Instance.CanGoBack)
                Presentation.Services.NavigationService.Instance.GoBack();
        }

        // ── One-time control wiring ────────────────────────────────────────

        private void InitializeControls()
        {
            // ── Enable Report ────────────────────────────────────────────
            LstEnableReport.Visibility = System.Windows.Visibility.Visible;
            // ItemsSource is cleared before Items.Clear because WPF throws if Items is modified
            // while ItemsSource is set.
            LstEnableReport.ItemsSource = null;
            LstEnableReport.Items.Clear();
            TxtEnableReport.ResetFilterCache();
            TxtEnableReport.BoxType = 4;
            TxtEnableReport.MaxElmt = 3;
            // The same reset, configure, bind and UpdateListBox sequence is repeated for the
            // Dealer Type and Filling lists below.
            LstEnableReport.ItemsSource = vm.VatGstTypeOptions;
            TxtEnableReport.UpdateListBox(LstEnableReport);
            TxtEnableReport.ShowListAtStartup = true;

            // ── Dealer Type ──────────────────────────────────────────────
            LstDealerType.Visibility = System.Windows.Visibility.Visible;
            LstDealerType.ItemsSource = null;
            LstDealerType.Items.Clear();
            TxtDealerType.ResetFilterCache();
            TxtDealerType.BoxType = 4;
            TxtDealerType.MaxElmt = 3;
            LstDealerType.ItemsSource = vm.DealerTypeOptions;
            TxtDealerType.UpdateListBox(LstDealerType);
            TxtDealerType.ShowListAtStartup = true;

            // ── Filling Frequency ─────────────────────────────────────────
            LstFilling.Visibility = System.Windows.Visibility.Visible;
            LstFilling.ItemsSource = null;
            LstFilling.Items.Clear();
            TxtFilling.ResetFilterCache();
            TxtFilling.BoxType = 4;
            TxtFilling.MaxElmt = 3;
            LstFilling.ItemsSource = vm.FillingFrequencyOptions;
            TxtFilling.UpdateListBox(LstFilling);
            TxtFilling.ShowListAtStartup = true;

            // ── Tax Category — browse (masters RecType=60) ────────────────
            CBrHelp1 cb = new CBrHelp1();
            // Unlike the three fixed lists, Tax Category is filled from masters of RecType 60
            // through the browse helper given to UpdateBrowse before UpdateListBox.
            cb.MaxElmt        = 5;
            cb.ShowAllMasters = false;
            cb.RecType        = 60;
            LstTaxCategory.Visibility = System.Windows.Visibility.Visible;
            LstTaxCategory.ItemsSource = null;
            LstTaxCategory.Items.Clear();
            TxtTaxCategory.BoxType = 5; // Browse
            TxtTaxCategory.MaxElmt = 5;
            TxtTaxCategory.UpdateBrowse(cb, false);
            TxtTaxCategory.UpdateListBox(LstTaxCategory);
            TxtTaxCategory.ShowListAtStartup = true;
        }

        // ── QuaraNex event handlers ────────────────────────────────────────

        private void ButtonControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void TxtEnableReport_GotFocus(object sender, RoutedEventArgs e)
        {
            // Only this dropdown checks CanBeChanged, so the locked tax type never opens its list.
            if (!TxtEnableReport.CanBeChanged) return;
            PopupEnableReport.IsOpen = true;
        }

        private void TxtEnableReport_LostFocus(object sender, RoutedEventArgs e)
        {
            // Deferred so the check runs after focus has moved. If focus went into the list, the
            // popup stays open for selection.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstEnableReport.IsKeyboardFocusWithin)
                    PopupEnableReport.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Dealer Type, Filling and Tax Category follow the same open-on-focus,
        /// deferred-close-on-blur pattern without a lock check.
        /// </summary>
        private void TxtDealerType_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupDealerType.IsOpen = true;
        }

        private void TxtDealerType_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstDealerType.IsKeyboardFocusWithin)
                    PopupDealerType.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtFilling_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFilling.IsOpen = true;
        }

        private void TxtFilling_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstFilling.IsKeyboardFocusWithin)
                    PopupFilling.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtTaxCategory_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupTaxCategory.IsOpen = true;
        }

        private void TxtTaxCategory_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!LstTaxCategory.IsKeyboardFocusWithin)
                    PopupTaxCategory.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        // ── Popup overlay ─────────────────────────────────────────────────

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // The close button and Escape both go through ClosePopupOverlay, so the overlay state
            // lives in the view model.
            vm.ClosePopupOverlay();
        }

        /// <summary>
        /// Depth-first search that returns the first T in pre-order, or null when no descendant
        /// matches.
        /// </summary>
        private static T FindVisualChild<T>(System.Windows.DependencyObject parent) where T : System.Windows.DependencyObject
        {
            int count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;
                var found = FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        // ── GSTIN: blur / Tab validates via ValidateEntry ──────────────────
        private void TxtGstin_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                _validatingGSTINInKeyDown = true;
                try
                {
                    // Focus moves on only when validation passes. The finally block clears the
                    // flag even if validation throws, and Handled stops the Enter key from going
                    // any further.
                    if (vm.ValidateGstin()) TxtDealerType.Focus();
                }
                finally
                {
                    _validatingGSTINInKeyDown = false;
                }
                e.Handled = true;
            }
        }

        private void TxtGstin_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // e.IsValid is always true, so a failed GSTIN never keeps focus in the box. For
            // example, typing a value and tabbing away validates and caches it, and tabbing
            // through again with the same text skips the call.
            if (_validatingGSTINInKeyDown) { e.IsValid = true; return; }
            string curr = vm.Gstin?.Trim() ?? "";
            if (curr == _lastValidatedGstin)
            {
                e.IsValid = true; return;
            }

            bool result = vm.ValidateGstin();
            _lastValidatedGstin = curr;
            _lastGstinResult = result;
            e.IsValid = true;
        }


        // ── PAN: blur / Tab validates via ValidateEntry ───────────────────
        private void TxtPan_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // A null PAN becomes empty before being upper-cased, and the validation result decides
            // whether focus may leave the box.
            vm.SignatoryPan = (vm.SignatoryPan ?? "").ToUpper();
            e.IsValid = vm.ValidateSignatoryPan(true);
        }


        private void CloseAllDropdownPopups()
        {
            // Closes the four dropdown popups together.
            PopupEnableReport.IsOpen = false;
            PopupDealerType.IsOpen = false;
            PopupFilling.IsOpen = false;
            PopupTaxCategory.IsOpen = false;
        }
        private void Page_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes an open overlay first. Only when no overlay is open does it navigate
            // back, and the key stays unhandled if neither applies.
            if (e.Key == Key.Escape)
            {
                if (vm.IsPopupOverlayOpen)
                {
                    vm.ClosePopupOverlay();
                    e.Handled = true;
                }
                else if (Presentation.Services.NavigationService.Instance.CanGoBack)
                {
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            }
        }
    }
}
