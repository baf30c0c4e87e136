using Controller.Constants;
using Controller.DTOs;
using Presentation.ViewModels;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.Views
{
    /// <summary>
    /// Code-behind for FrmGSTInfo.
    /// MVVM STANDARD: Only UI/ViewModel interactions should be in this file. Data loading belongs in ViewModel or Service.
    /// </summary>
    public partial class FrmGSTInfo : Page
    {
        /// <summary>
        /// This is the same instance assigned as DataContext in the constructor.
        /// </summary>
        public FrmGSTInfoViewModel ViewModel => vm;

        /// <summary>
        /// ViewModel created in the constructor and used as DataContext.
        /// </summary>
        private FrmGSTInfoViewModel vm;


        /// <summary>
        /// Default constructor for XAML.
        /// </summary>
        public FrmGSTInfo() : this(isPopupMode: true) { }

        /// <summary>
        /// Constructor with popup mode support for VoucherEntry integration.
        /// </summary>
        /// <param name="isPopupMode">If true, saves to VoucherEntry instead of database, closes as dialog</param>
        public FrmGSTInfo(bool isPopupMode)
        {
            InitializeComponent();

            // Popup content is hosted outside the page's visual tree, so each popup card and its
            // list are attached to the theme separately.
            Presentation.Services.ThemeManager.Attach(this);
            Presentation.Services.ThemeManager.Attach(PopupGSTPaymentTypeCard);
            Presentation.Services.ThemeManager.Attach(LstGSTPaymentType);
            Presentation.Services.ThemeManager.Attach(PopupGSTAdjSubDetCard);
            Presentation.Services.ThemeManager.Attach(LstGSTAdjSubDet);
            
            // Bindings in the XAML resolve only once this DataContext is set.
            vm = new FrmGSTInfoViewModel(isPopupMode);
            this.DataContext = vm;

            // Subscribe to ViewModel events
            vm.RequestClose += ViewModel_RequestClose;
            vm.AdjustmentTypeChanged += ViewModel_AdjustmentTypeChanged;

            // Add keyboard handler for shortcuts
            this.PreviewKeyDown += page_PreviewKeyDown;

            // Initialize controls
            this.Loaded += FrmGSTInfo_Loaded;
            initializeControls();
        }

        private void FrmGSTInfo_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus on first field
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                new System.Action(() =>
                {
                    TxtGSTPaymentType.Focus();
                }));
        }

        /// <summary>
        /// Handles ViewModel close request
        /// </summary>
        private void ViewModel_RequestClose(object sender, System.EventArgs e)
        {
            // When there is no back entry, this close request does nothing here, unlike Escape,
            // which falls back to closing the window.
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Handles keyboard shortcuts
        /// </summary>
        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // F2 saves only with no modifier keys held. It is marked handled even when the save
            // cannot execute, so it never reaches other controls.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                // Save command
                if (vm?.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                {
                    vm.SaveCommand.Execute(null);
                }
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // When there is no back history, for example in a hosting dialog window, Escape
                // closes the owning window instead of navigating back.
                var navService = NavigationService.GetNavigationService(this);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(this);
                    window?.Close();
                }
                // Escape is handled whatever modifier keys are held.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Refresh list after runtime changes
        /// </summary>
        public void RefreshGSTPaymentTypeList()
        {
            // When the option list is null, MaxElmt keeps its previous value, which is 5 from
            // initializeControls if it was never refreshed.
            if (vm.GSTPaymentTypeOptions != null)
                TxtGSTPaymentType.MaxElmt = vm.GSTPaymentTypeOptions.Count;
            fillList(TxtGSTPaymentType, LstGSTPaymentType, vm.GSTPaymentTypeOptions);
            TxtGSTPaymentType.UpdateListBox(LstGSTPaymentType, PopupGSTPaymentType);
            TxtGSTAdjSubDet.UpdateListBox(LstGSTAdjSubDet, PopupGSTAdjSubDet);
            // Visibility is re-applied after the lists are rebuilt, because it depends on the
            // current payment or adjustment type.
            ApplyRecTypeVisibility();
        }

        /// <summary>
        /// Configure QuaraNex controls for this form
        /// </summary>
        private void initializeControls()
        {
            // The decimal count is read once at construction. A change to CurDecimal afterwards
            // does not reach these amount boxes.
            int decimals = CompSettings.CurDecimal;

            // GSTPaymentType - ComboBox-style with popup list
            TxtGSTPaymentType.BoxType = EleType.StringType;
            TxtGSTPaymentType.MaxChar = 40;
            // This limit of 5 holds until RefreshGSTPaymentTypeList sets it to the option count.
            TxtGSTPaymentType.MaxElmt = 5; // Updated to the option count on refresh
            TxtGSTPaymentType.ShowListAtStartup = true;
            TxtGSTPaymentType.UpdateListBox(LstGSTPaymentType, PopupGSTPaymentType);

            TxtGSTAdjSubDet.BoxType = EleType.StringType;
            TxtGSTAdjSubDet.ShowListAtStartup = true;
            TxtGSTAdjSubDet.UpdateListBox(LstGSTAdjSubDet, PopupGSTAdjSubDet);

            // Description
            TxtDescription.BoxType = EleType.TextType;
            TxtDescription.MaxChar = 100;

            // PeriodEnding
            TxtPeriodEnding.BoxType = EleType.DateType;
            TxtPeriodEnding.MaxChar = 10;

            // Tax Amounts
            TxtTaxAmountCGST.BoxType = EleType.AmountType;
            TxtTaxAmountCGST.MaxChar = 16;
            TxtTaxAmountCGST.MaxDecimal = decimals;

            TxtTaxAmountSGST.BoxType = EleType.AmountType;
            TxtTaxAmountSGST.MaxChar = 16;
            TxtTaxAmountSGST.MaxDecimal = decimals;

            TxtTaxAmountIGST.BoxType = EleType.AmountType;
            TxtTaxAmountIGST.MaxChar = 16;
            TxtTaxAmountIGST.MaxDecimal = decimals;

            TxtTaxAmountCess.BoxType = EleType.AmountType;
            TxtTaxAmountCess.MaxChar = 16;
            TxtTaxAmountCess.MaxDecimal = decimals;

            TxtTaxAmountAddlCess.BoxType = EleType.AmountType;
            TxtTaxAmountAddlCess.MaxChar = 16;
            TxtTaxAmountAddlCess.MaxDecimal = decimals;

            // Interest
            TxtInterestCGST.BoxType = EleType.AmountType;
            TxtInterestCGST.MaxChar = 16;
            TxtInterestCGST.MaxDecimal = decimals;

            TxtInterestSGST.BoxType = EleType.AmountType;
            TxtInterestSGST.MaxChar = 16;
            TxtInterestSGST.MaxDecimal = decimals;

            TxtInterestIGST.BoxType = EleType.AmountType;
            TxtInterestIGST.MaxChar = 16;
            TxtInterestIGST.MaxDecimal = decimals;

            TxtInterestCess.BoxType = EleType.AmountType;
            TxtInterestCess.MaxChar = 16;
            TxtInterestCess.MaxDecimal = decimals;

            TxtInterestAddlCess.BoxType = EleType.AmountType;
            TxtInterestAddlCess.MaxChar = 16;
            TxtInterestAddlCess.MaxDecimal = decimals;

            // Penalty
            TxtPenaltyCGST.BoxType = EleType.AmountType;
            TxtPenaltyCGST.MaxChar = 16;
            TxtPenaltyCGST.MaxDecimal = decimals;

            TxtPenaltySGST.BoxType = EleType.AmountType;
            TxtPenaltySGST.MaxChar = 16;
            TxtPenaltySGST.MaxDecimal = decimals;

            TxtPenaltyIGST.BoxType = EleType.AmountType;
            TxtPenaltyIGST.MaxChar = 16;
            TxtPenaltyIGST.MaxDecimal = decimals;

            TxtPenaltyCess.BoxType = EleType.AmountType;
            TxtPenaltyCess.MaxChar = 16;
            TxtPenaltyCess.MaxDecimal = decimals;

            TxtPenaltyAddlCess.BoxType = EleType.AmountType;
            TxtPenaltyAddlCess.MaxChar = 16;
            TxtPenaltyAddlCess.MaxDecimal = decimals;

            // Late Fee
            TxtLateFeeCGST.BoxType = EleType.AmountType;
            TxtLateFeeCGST.MaxChar = 16;
            TxtLateFeeCGST.MaxDecimal = decimals;

            TxtLateFeeSGST.BoxType = EleType.AmountType;
            TxtLateFeeSGST.MaxChar = 16;
            TxtLateFeeSGST.MaxDecimal = decimals;

            TxtLateFeeIGST.BoxType = EleType.AmountType;
            TxtLateFeeIGST.MaxChar = 16;
            TxtLateFeeIGST.MaxDecimal = decimals;

            TxtLateFeeCess.BoxType = EleType.AmountType;
            TxtLateFeeCess.MaxChar = 16;
            TxtLateFeeCess.MaxDecimal = decimals;

            TxtLateFeeAddlCess.BoxType = EleType.AmountType;
            TxtLateFeeAddlCess.MaxChar = 16;
            TxtLateFeeAddlCess.MaxDecimal = decimals;

            // Challan Details
            TxtChallanNo.BoxType = EleType.TextType;
            TxtChallanNo.MaxChar = 40;

            TxtChallanDate.BoxType = EleType.DateType;
            TxtChallanDate.MaxChar = 10;

            TxtChequeDDNo.BoxType = EleType.TextType;
            TxtChequeDDNo.MaxChar = 10;

            TxtChequeDDDate.BoxType = EleType.DateType;
            TxtChequeDDDate.MaxChar = 10;

            TxtBankName.BoxType = EleType.TextType;
            TxtBankName.MaxChar = 40;

            TxtBankCode.BoxType = EleType.TextType;
            TxtBankCode.MaxChar = 20;
        }

        /// <summary>
        /// Applies RecType-based visibility for GST Payment vs Adjustment mode.
        /// RecType 1 (Payment): challan details shown, sub-detail and description hidden.
        /// RecType 2 (Adjustment): Payment/Interest/Penalty/LateFee visibility decided by adjustment type (TxtGSTPaymentType).
        /// </summary>
        public void ApplyRecTypeVisibility()
        {
            if (vm == null) return;

            //Update title text based on RecType
            if (vm.RecType == 1) // GST Payment
            {
                LblGSTPaymentType.Text = "GST Payment Type";
                LblGSTPaymentDetailsHeader.Text = "GST Payment Details";
                // The title goes to the first top-menu entry and is skipped when the menu is null
                // or empty.
                if (vm.TopMenu != null && vm.TopMenu.Count > 0)
                    vm.TopMenu[0].TitleText = "GST Payment Details";
            }
            else // GST Adjustment
            {
                LblGSTPaymentType.Text = "GST Adjustment Type";
                LblGSTPaymentDetailsHeader.Text = "GST Adjustment Details";
                if (vm.TopMenu != null && vm.TopMenu.Count > 0)
                    vm.TopMenu[0].TitleText = "GST Adjustment Details";
            }


            // LblGSTAdjSubDet / TxtGSTAdjSubDet - only for Adjustment
            if (vm.RecType == 1)
            {
                LblGSTAdjSubDet.Visibility = Visibility.Collapsed;
                TxtGSTAdjSubDet.Visibility = Visibility.Collapsed;

                // Description – show only for Adjustment
                LblDescription.Visibility = Visibility.Collapsed;
                TxtDescription.Visibility = Visibility.Collapsed;
            }





            // CESS – show only if ST Surcharge enabled
            if (CompSettings.STSurcharge)
            {
                setCessColumnVisibility(Visibility.Visible);

                // Additional CESS – show only if enabled
                if (CompSettings.SurchargeEnableAddCess)
                    setAddlCessColumnVisibility(Visibility.Visible);
                else
                    setAddlCessColumnVisibility(Visibility.Collapsed);
            }
            else
            {
                setCessColumnVisibility(Visibility.Collapsed);
                setAddlCessColumnVisibility(Visibility.Collapsed);
            }

            // Record types other than 1 and 2 leave the challan section in its current state,
            // though the title code above treats any type other than 1 as an adjustment.
            if (vm.RecType == 2)
            {
                setChallanSectionVisibility(Visibility.Collapsed);
            }
            else if (vm.RecType == 1)
            {
                setChallanSectionVisibility(Visibility.Visible);
            }

            // This must run after the cess calls above. The section setters touch cess cells only
            // when the company settings enable them, so a cess column hidden above stays hidden.
            // Collapsed rows here also hide their visible cess cells. Calling the cess setters
            // afterwards would re-show cess cells in rows this step hides.
            ApplyAdjustmentTypeVisibility();
        }

        /// <summary>
        /// Applies Payment/Interest/Penalty/LateFee visibility based on adjustment type (TxtGSTPaymentType).
        /// Unrecognised types hide the details section.
        /// </summary>
        private void ApplyAdjustmentTypeVisibility()
        {
            if (vm == null) return;

            // Every record type other than 2 shows all detail rows. The early return leaves
            // description and sub-detail as ApplyRecTypeVisibility set them, so for type 1 they
            // stay collapsed.
            if (vm.RecType != 2)
            {
                setPaymentDetailsSectionVisibility(Visibility.Visible);
                setInterestPenaltyFeeVisibility(Visibility.Visible);
                return;
            }

            // A null selection becomes an empty string, and any type the view model does not map
            // to 3, 4, 5 or 9 to 12 lands in the final branch, which hides the whole details
            // section, description and sub-detail.
            int adjType = vm.StringToGSTAdjustmentType(vm.GSTPaymentType ?? "");
            // Detailed adjustment
            if (adjType == 5 ||
                adjType == 4 ||
                adjType == 3)
            {
                setPaymentDetailsSectionVisibility(Visibility.Visible);
                setInterestPenaltyFeeVisibility(Visibility.Visible);
                // Description – show for detailed adjustment
                LblDescription.Visibility = Visibility.Visible;
                TxtDescription.Visibility = Visibility.Visible;
                // GSTAdjSubDet – show for detailed adjustment
                LblGSTAdjSubDet.Visibility = Visibility.Visible;
                TxtGSTAdjSubDet.Visibility = Visibility.Visible;
            }
            else if (adjType == 9 ||
                     adjType == 10 ||
                     adjType == 11 ||
                     adjType == 12)
            {
                setPaymentDetailsSectionVisibility(Visibility.Visible);
                // Description – show
                LblDescription.Visibility = Visibility.Visible;
                TxtDescription.Visibility = Visibility.Visible;
                // GSTAdjSubDet – hide
                LblGSTAdjSubDet.Visibility = Visibility.Collapsed;
                TxtGSTAdjSubDet.Visibility = Visibility.Collapsed;
                
                // Types 11 and 12 keep the tax amount row but hide the interest, penalty and
                // late-fee rows. Types 9 and 10 show all four rows.
                if (adjType == 11 || adjType == 12)
                {
                    setInterestPenaltyFeeVisibility(Visibility.Collapsed);
                }
                else
                {
                    setInterestPenaltyFeeVisibility(Visibility.Visible);
                }
            }
            else // no valid selection: hide all
            {
                setPaymentDetailsSectionVisibility(Visibility.Collapsed);
                // Description – hide for no valid selection
                LblDescription.Visibility = Visibility.Collapsed;
                TxtDescription.Visibility = Visibility.Collapsed;
                // GSTAdjSubDet – hide for no valid selection
                LblGSTAdjSubDet.Visibility = Visibility.Collapsed;
                TxtGSTAdjSubDet.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Copies a changed option list into a list box: once opened, a list box keeps its own copy of the
        /// rows (QuaraNex.ShowList drops ItemsSource), so the copy and the box's cached rows are renewed.
        /// </summary>
        private static void fillList(Presentation.Controls.QuaraNex box, ListBox list, IEnumerable<string> items)
        {
            list.ItemsSource = null;
            list.Items.Clear();
            foreach (string item in items ?? new List<string>()) list.Items.Add(item);
            box.ResetFilterCache();
        }

        /// <summary>
        /// Handles ViewModel AdjustmentTypeChanged: re-apply visibility.
        /// </summary>
        private void ViewModel_AdjustmentTypeChanged(object sender, System.EventArgs e)
        {
            fillList(TxtGSTAdjSubDet, LstGSTAdjSubDet, vm.SubDetailTypeList);
            ApplyAdjustmentTypeVisibility();

            // The sub-detail box takes focus ahead of description. Loaded priority defers the
            // focus until layout has run, so a box that has just become visible can receive it.
            if (TxtGSTAdjSubDet.Visibility == Visibility.Visible)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new System.Action(() => { TxtGSTAdjSubDet.Focus(); }));
            }
            else if (TxtDescription.Visibility == Visibility.Visible)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new System.Action(() => { TxtDescription.Focus(); }));
            }
        }

        /// <summary>
        /// Sets CESS column visibility for all rows.
        /// </summary>
        private void setCessColumnVisibility(Visibility vis)
        {
            LblHeaderCess.Visibility = vis;
            TxtTaxAmountCess.Visibility = vis;
            TxtInterestCess.Visibility = vis;
            TxtPenaltyCess.Visibility = vis;
            TxtLateFeeCess.Visibility = vis;
        }

        /// <summary>
        /// Sets Additional CESS column visibility for all rows.
        /// </summary>
        private void setAddlCessColumnVisibility(Visibility vis)
        {
            LblHeaderAddlCess.Visibility = vis;
            TxtTaxAmountAddlCess.Visibility = vis;
            TxtInterestAddlCess.Visibility = vis;
            TxtPenaltyAddlCess.Visibility = vis;
            TxtLateFeeAddlCess.Visibility = vis;
        }

        /// <summary>
        /// Sets Challan Details section visibility.
        /// </summary>
        private void setChallanSectionVisibility(Visibility vis)
        {
            SepChallan.Visibility = vis;
            LblChallanDetailsHeader.Visibility = vis;
            LblChallanNoDate.Visibility = vis;
            TxtChallanNo.Visibility = vis;
            TxtChallanDate.Visibility = vis;
            LblChequeDDNoDate.Visibility = vis;
            TxtChequeDDNo.Visibility = vis;
            TxtChequeDDDate.Visibility = vis;
            LblBankNameCode.Visibility = vis;
            TxtBankName.Visibility = vis;
            TxtBankCode.Visibility = vis;
        }

        /// <summary>
        /// Sets GST Payment Details section visibility. When hidden, Interest/Penalty/LateFee are also hidden.
        /// </summary>
        private void setPaymentDetailsSectionVisibility(Visibility vis)
        {
            LblGSTPaymentDetailsHeader.Visibility = vis;
            LblHeaderCGST.Visibility = vis;
            LblHeaderSGST.Visibility = vis;
            LblHeaderIGST.Visibility = vis;

            // The cess cells change only when their setting is on. With the setting off they stay
            // collapsed whichever value is passed.
            if (CompSettings.STSurcharge)
                LblHeaderCess.Visibility = vis;
            if (CompSettings.STSurcharge && CompSettings.SurchargeEnableAddCess)
                LblHeaderAddlCess.Visibility = vis;
            
            LblTaxAmount.Visibility = vis;
            TxtTaxAmountCGST.Visibility = vis;
            TxtTaxAmountSGST.Visibility = vis;
            TxtTaxAmountIGST.Visibility = vis;
            if (CompSettings.STSurcharge)
                TxtTaxAmountCess.Visibility = vis;
            if (CompSettings.STSurcharge && CompSettings.SurchargeEnableAddCess)
                TxtTaxAmountAddlCess.Visibility = vis;

            // Interest, Penalty, Late Fee follow Payment Details visibility
            if (vis == Visibility.Collapsed)
                setInterestPenaltyFeeVisibility(Visibility.Collapsed);
        }

        /// <summary>
        /// Sets Interest, Penalty, Late Fee rows visibility.
        /// </summary>
        private void setInterestPenaltyFeeVisibility(Visibility vis)
        {
            // Interest
            LblInterest.Visibility = vis;
            TxtInterestCGST.Visibility = vis;
            TxtInterestSGST.Visibility = vis;
            TxtInterestIGST.Visibility = vis;
            if (CompSettings.STSurcharge)
                TxtInterestCess.Visibility = vis;
            if (CompSettings.STSurcharge && CompSettings.SurchargeEnableAddCess)
                TxtInterestAddlCess.Visibility = vis;

            // Penalty
            LblPenalty.Visibility = vis;
            TxtPenaltyCGST.Visibility = vis;
            TxtPenaltySGST.Visibility = vis;
            TxtPenaltyIGST.Visibility = vis;
            if (CompSettings.STSurcharge)
                TxtPenaltyCess.Visibility = vis;
            if (CompSettings.STSurcharge && CompSettings.SurchargeEnableAddCess)
                TxtPenaltyAddlCess.Visibility = vis;

            // Late Fee
            LblLateFee.Visibility = vis;
            TxtLateFeeCGST.Visibility = vis;
            TxtLateFeeSGST.Visibility = vis;
            TxtLateFeeIGST.Visibility = vis;
            if (CompSettings.STSurcharge)
                TxtLateFeeCess.Visibility = vis;
            if (CompSettings.STSurcharge && CompSettings.SurchargeEnableAddCess)
                TxtLateFeeAddlCess.Visibility = vis;
        }

        /// <summary>
        /// Validates that Period Ending date falls within current financial year.
        /// </summary>
        private void TxtPeriodEnding_ValidateEntry(object sender, Presentation.Controls.ValidateEntryEventArgs e)
        {
            // An empty or blank period-ending value passes validation.
            if (vm == null || string.IsNullOrWhiteSpace(vm.PeriodEnding))
                return;

            // Only the exact dd/MM/yyyy form in invariant culture parses. Single-digit days or
            // months and other separators fail to parse, and the entry then passes without any
            // year check.
            if (System.DateTime.TryParseExact(vm.PeriodEnding, "dd/MM/yyyy",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out System.DateTime periodDate))
            {
                if (!Helpers.CommonFunctions.ValidDateInCurFY(periodDate, "Period Ending Date", out string errorMsg))
                {
                    // This handler only ever marks the entry invalid. It never sets IsValid back
                    // to true.
                    e.IsValid = false;
                    Services.PopupService.Instance.ShowError("Invalid Date", errorMsg, null);
                }
            }
        }

        /// <summary>
        /// Loads data from DTO. MVVM Strict: Populates the property being used in XAML (the ViewModel).
        /// </summary>
        public bool setData(GstJvDTO dto, List<AccDetail> accEntries = null)
        {
            // This returns false and loads nothing when the DataContext has been replaced by
            // something other than this form's view model.
            var v = this.DataContext as FrmGSTInfoViewModel;
            if (v != null) 
            {
                // Extract GST amounts from account postings if provided (for running voucher)
                if (accEntries != null && accEntries.Count > 0)
                {
                    // A null or empty posting list skips the extraction. When extraction does run,
                    // it runs before the DTO is loaded.
                    v.extractGSTAmountsFromAccounts(accEntries);
                }
                v.LoadFromDTO(dto); 
                // Visibility is re-applied because loading can change the record type and the
                // selected type.
                ApplyRecTypeVisibility();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Gets data from ViewModel. MVVM Strict: Pulls data directly from the ViewModel.
        /// Convenience method for VoucherEntry compatibility.
        /// </summary>
        public GstJvDTO getData()
        {
            var v = this.DataContext as FrmGSTInfoViewModel;
            // This returns null when the DataContext is not the view model.
            return v?.MapToDTO();
        }
    }
}
