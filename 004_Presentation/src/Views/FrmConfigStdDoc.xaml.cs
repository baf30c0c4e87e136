/*
 * Code-behind for a WPF page that edits a standard document print configuration through
 * FrmConfigStdDocViewModel, which it creates from the given vchType and uses as the page's
 * DataContext. The constructor wires view-model events to navigation. An options sub-page opens
 * inside PopupFrame, and closing it calls back into the view model. Vm_PropertyChanged saves
 * keyboard focus when the popup opens and restores it when it closes. Page-level key handling maps
 * F2 to saving, either the popup's command or the main one, and Escape to closing. Scrolling the
 * page closes any open dropdown popups found in the visual tree.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmConfigStdDoc.xaml
    /// </summary>
    public partial class FrmConfigStdDoc : Page
    {
        /// <summary>
        /// The one view model for the page, created in the constructor; every handler below reads
        /// and changes it.
        /// </summary>
        FrmConfigStdDocViewModel vm;
        /// <summary>
        /// Delegates with vchType 0, so a page created this way gets a view model built for type 0.
        /// </summary>
        public FrmConfigStdDoc() : this(0) { } // for instantiate pages during dynamic creation through navigation

        /// <summary>
        /// The order matters: named controls exist only after InitializeComponent, and
        /// initializeControls reads option collections from vm, so vm must be built before it runs.
        /// </summary>
        public FrmConfigStdDoc(int vchType)
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            vm = new FrmConfigStdDocViewModel(vchType);
            this.DataContext = vm;
            vm.RequestClose += ViewModel_RequestClose;
            vm.PropertyChanged += Vm_PropertyChanged;
            // Each options request hooks the options object's close event to vm.ClosePopup and
            // shows StdDocOptions in PopupFrame. Setting IsPopupOpen afterwards makes
            // Vm_PropertyChanged record the element focused at that moment.
            vm.OpenOptions += (s, options) =>
            {
                options.RequestClose += (o, e) => vm.ClosePopup();
                PopupFrame.Navigate(new StdDocOptions(options));
                vm.IsPopupOpen = true;
            };
            // Passes the page's own vchType, 0L, true and the view model's current StdDocConfig to
            // the optional-field printing page.
            vm.NavigateToOptionalFieldPrint += (s, e) => Services.NavigationService.Instance.NavigateTo(new FrmOFPrinting(vchType, 0L, true, vm.StdDocConfig, null));

            initializeControls();

            TxtImagePath.ValidateEntry += TxtImagePath_ValidateEntry;

            PreviewKeyDown += Page_PreviewKeyDown;

            // Focus and the scroll hookup wait for Loaded, because IsVisible is false and the
            // visual tree is not built before the page is loaded.
            Loaded += (s, e) =>
            {
                setInitialFocus();
                // The first ScrollViewer found depth-first is used; if there is none, scrolling
                // never closes dropdowns.
                var scrollViewer = FindVisualChild<ScrollViewer>(this);
                if (scrollViewer != null) scrollViewer.ScrollChanged += MainScrollViewer_ScrollChanged;
            };
        }

        /// <summary>
        /// Tries the candidates in listed order and stops at the first visible, enabled element
        /// that accepts focus. If none does, focus is left where it was.
        /// </summary>
        private void setInitialFocus()
        {
            var candidates = new UIElement[]
            {
                TxtDocumentName, TxtCompanyName, TxtAddress2, TxtAddressLine2,
                TxtHeader, TglPrePrintedHeader, TxtLinesToSkip,
            };

            foreach (var el in candidates)
            {
                if (el != null && el.IsVisible && el.IsEnabled)
                {
                    if (el.Focus())
                        return;
                }
            }
        }

        private void ViewModel_RequestClose(object? sender, EventArgs e)
        {
            Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Holds the element to refocus after the popup closes; null when nothing is pending.
        /// </summary>
        private UIElement? _elementFocusedBeforePopup;

        private void Vm_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsPopupOpen changes matter here; other property notifications are ignored.
            if (e.PropertyName != nameof(FrmConfigStdDocViewModel.IsPopupOpen)) return;

            if (vm.IsPopupOpen)
            {
                // If the focused element is not a UIElement, the cast gives null, so nothing is
                // restored on close.
                _elementFocusedBeforePopup = Keyboard.FocusedElement as UIElement;
            }
            else
            {
                var target = _elementFocusedBeforePopup;
                // Cleared before refocusing so a later close without a new open does not refocus a
                // stale element.
                _elementFocusedBeforePopup = null;
                if (target != null)
                {
                    // Focus is queued at Input priority rather than set at once, so it runs after
                    // work already queued at higher priority, such as layout from the popup
                    // closing.
                    Dispatcher.BeginInvoke(new Action(() => target.Focus()),
                        System.Windows.Threading.DispatcherPriority.Input);
                }
            }
        }

        private void initializeControls()
        {
            LstInvoiceHeading.Visibility = Visibility.Visible;
            // Items must be empty before ItemsSource is assigned, or WPF throws
            // InvalidOperationException; the same clear-then-bind step repeats for each list field
            // below.
            LstInvoiceHeading.Items.Clear();
            TxtInvoiceHeading.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtInvoiceHeading.MaxElmt = 3;
            TxtInvoiceHeading.MaxChar = 100;
            LstInvoiceHeading.ItemsSource = vm.InvoiceHeadingOptions;
            TxtInvoiceHeading.UpdateListBox(LstInvoiceHeading);
            TxtInvoiceHeading.ShowListAtStartup = true;

            LstBody.Visibility = Visibility.Visible;
            LstBody.Items.Clear();
            TxtBody.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtBody.MaxElmt = 3;
            LstBody.ItemsSource = vm.BodyOptions;
            TxtBody.UpdateListBox(LstBody);
            TxtBody.ShowListAtStartup = true;

            LstPrintTaxSummary.Visibility = Visibility.Visible;
            LstPrintTaxSummary.Items.Clear();
            TxtPrintTaxSummary.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtPrintTaxSummary.MaxElmt = 3;
            LstPrintTaxSummary.ItemsSource = vm.PrintTaxSummaryOptions;
            TxtPrintTaxSummary.UpdateListBox(LstPrintTaxSummary);
            TxtPrintTaxSummary.ShowListAtStartup = true;

            LstPosition2.Visibility = Visibility.Visible;
            LstPosition2.Items.Clear();
            TxtPosition2.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtPosition2.MaxElmt = 3;
            LstPosition2.ItemsSource = vm.PositionOptions;
            TxtPosition2.UpdateListBox(LstPosition2);
            TxtPosition2.ShowListAtStartup = true;

            LstPrintType.Visibility = Visibility.Visible;
            LstPrintType.Items.Clear();
            TxtPrintType.BoxType = Presentation.Controls.QuaraNex.BoxTypes.LISTBOX;
            TxtPrintType.MaxElmt = 3;
            LstPrintType.ItemsSource = vm.PrintTypeOptions;
            TxtPrintType.UpdateListBox(LstPrintType);
            TxtPrintType.ShowListAtStartup = true;

            // Height and width take numbers up to MaxChar 5. Lines to skip also sets MaxDecimal to
            // 0.
            TxtHeight.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtHeight.MaxChar = 5;
            TxtWidth.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtWidth.MaxChar = 5;
            TxtLinesToSkip.BoxType = Presentation.Controls.QuaraNex.BoxTypes.Num;
            TxtLinesToSkip.MaxChar = 3;
            TxtLinesToSkip.MaxDecimal = 0;

            // Explicit TabIndex values set the keyboard order from the heading fields, through the
            // toggles, to the signatory fields.
            TxtInvoiceHeading.TabIndex = 1;
            TxtHeader.TabIndex = 2;
            TxtCompanyName.TabIndex = 3;
            TxtAddress2.TabIndex = 4;
            TxtAddressLine2.TabIndex = 5;
            TglPrePrintedHeader.TabIndex = 6;
            TxtLinesToSkip.TabIndex = 7;
            TglPrintLogo.TabIndex = 8;
            TxtImagePath.TabIndex = 9;
            BtnBrowseImage.TabIndex = 9;
            TxtPosition2.TabIndex = 10;
            TxtHeight.TabIndex = 11;
            TxtWidth.TabIndex = 12;
            TxtPrintType.TabIndex = 13;
            TxtPrintTaxSummary.TabIndex = 14;
            TxtBody.TabIndex = 15;
            TglOuterBox.TabIndex = 16;
            TglItcEligibility.TabIndex = 17;
            TglPreAuthenticated.TabIndex = 18;
            TglCompanyPan.TabIndex = 19;
            TglCopyTitle.TabIndex = 20;
            TglNarration.TabIndex = 21;
            TglGstSeparately.TabIndex = 22;
            TglEInvoiceQrCode.TabIndex = 23;
            TglEInvIrnAckNo.TabIndex = 24;
            TglQuotationOrderChallan.TabIndex = 25;
            TglPartyDetails.TabIndex = 26;
            TglBillingShipping.TabIndex = 27;
            TglBillSundryDetails.TabIndex = 28;
            TglSalesmanName.TabIndex = 29;
            TglCancelledStamp.TabIndex = 30;
            BtnOptionalFieldsConfig.TabIndex = 31;
            TglEjectPage.TabIndex = 32;
            TglTotalQty.TabIndex = 33;
            TglFullPage.TabIndex = 34;
            TglVoucherCreationTime.TabIndex = 35;
            TglZeroAmountItems.TabIndex = 36;
            TglLandscapeMode.TabIndex = 37;
            TglSerialNoDetails.TabIndex = 38;
            TglPageNo.TabIndex = 39;
            TglBatchWiseDetails.TabIndex = 40;
            TglParameterizeDetails.TabIndex = 41;
            TxtDeclaration1.TabIndex = 42;
            TxtDeclaration2.TabIndex = 43;
            TxtTermsConditions.TabIndex = 44;
            TxtTermsConditions2.TabIndex = 45;
            TxtTermsConditions3.TabIndex = 46;
            TxtTermsConditions4.TabIndex = 47;
            TxtTermsConditions5.TabIndex = 48;
            TxtBankDetails.TabIndex = 49;
            TxtSignatoryFor.TabIndex = 50;
            TxtAuthorisedSignatory.TabIndex = 51;

            // Enable QuaraNex lock checks after InitializeComponent (controls exist)
            if (Domain.Users.Core.UserSession.isInitialized &&
                !Domain.Users.Policies.GeneralPermissionPolicy.allowCompModification().Invoke())
            {
                // Applied only when a user session is initialized and the company-modification
                // policy returns false. Background priority defers this until higher-priority
                // dispatcher work queued before it has run.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    TxtAddress2.CanBeChanged = false;
                    TxtAddress2.CantChangeMsg = "Address will be picked from State wise Details.";
                    TxtAddressLine2.CanBeChanged = false;
                    TxtAddressLine2.CantChangeMsg = "Address will be picked from State wise Details.";
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        private void TxtInvoiceHeading_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtInvoiceHeading_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtBody_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtBody_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtPrintTaxSummary_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPrintTaxSummary_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtPosition2_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPosition2_LostFocus(object sender, RoutedEventArgs e) { }
        private void TxtPrintType_GotFocus(object sender, RoutedEventArgs e) { }
        private void TxtPrintType_LostFocus(object sender, RoutedEventArgs e) { }

        /// <summary>
        /// A blank or whitespace path passes. A path that does not exist on disk shows a warning
        /// and sets IsValid to false. In every other case IsValid is left as the caller set it.
        /// </summary>
        private void TxtImagePath_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            string path = TxtImagePath.Text;
            if (!string.IsNullOrWhiteSpace(path) && !System.IO.File.Exists(path))
            {
                PopupService.Instance.ShowWarning("Validation Error", "The specified logo path does not exist. Please select a valid file.", null);
                e.IsValid = false;
            }
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            vm.ClosePopup();
        }

        /// <summary>
        /// PreviewKeyDown tunnels from the page down, so these keys are caught before the focused
        /// child control sees them. Both keys are marked handled even when no action runs.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                // With the popup open, F2 targets the popup's command; otherwise it runs
                // SaveCommand only if it exists and CanExecute is true.
                if (vm.IsPopupOpen)
                    tryExecutePopupSave();
                else if (vm.SaveCommand?.CanExecute(null) == true)
                    vm.SaveCommand.Execute(null);
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape closes the popup first. Only with no popup open does it ask to close the
                // whole page, and answering no leaves the page open.
                if (vm.IsPopupOpen)
                    vm.ClosePopup();
                else if (PopupService.Instance.AskYesNo("Would you like to close the form?", "Confirm"))
                    Services.NavigationService.Instance.ClosePage(typeof(FrmConfigStdDoc));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Uses reflection on the popup page's DataContext. OkCommand is preferred. If it is
        /// missing, null or not an ICommand, SaveCommand is used. A view model exposing both runs
        /// OkCommand only.
        /// </summary>
        private void tryExecutePopupSave()
        {
            var pageContent = PopupFrame.Content as Page;
            // Does nothing if the popup frame holds no Page or the page has no DataContext.
            if (pageContent == null) return;

            // Try sub-page DataContext for OkCommand or SaveCommand
            var dc = pageContent.DataContext;
            if (dc == null) return;

            var okProp = dc.GetType().GetProperty("OkCommand");
            var saveProp = dc.GetType().GetProperty("SaveCommand");
            var cmd = okProp?.GetValue(dc) as System.Windows.Input.ICommand
                   ?? saveProp?.GetValue(dc) as System.Windows.Input.ICommand;

            if (cmd != null && cmd.CanExecute(null))
                cmd.Execute(null);
        }

        private void Page_KeyDown(object sender, KeyEventArgs e) { }

        private void MainScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // ScrollChanged also fires for extent or viewport size changes with zero offset
            // change; those are ignored so resizing does not close dropdowns.
            if (e.VerticalChange == 0 && e.HorizontalChange == 0) return;
            CloseAllDropdownPopups(this);
        }

        /// <summary>
        /// Recursive walk of the whole visual tree under parent. It closes every open Popup except
        /// the one named "PopupOverlay" and keeps descending into each child either way.
        /// </summary>
        private static void CloseAllDropdownPopups(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Popup popup && popup.IsOpen && popup.Name != "PopupOverlay")
                    popup.IsOpen = false;
                CloseAllDropdownPopups(child);
            }
        }

        /// <summary>
        /// Depth-first, pre-order search over the children of parent, not parent itself. It returns
        /// the first T found, or null when the subtree holds none.
        /// </summary>
        private static T? FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                    return match;

                var descendant = FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }
    }
}
