/*
 * Holds a set of check toggles that choose which item amount components a bill sundry is applied
 * on: list amount, five discounts, five markups, tax, MRP, surcharge and additional cess. The
 * constructor fixes the enabled state of most toggles once from CompSettings, and the select-all
 * toggle and the OK check both work from those toggles. SetData loads the toggles from a BSMastDTO
 * and WriteToDTO copies them back. The OK command only validates the selection and then invokes
 * CloseAction; it writes nothing to a DTO itself.
 */
using Controller.Constants;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class FrmBSMastChsViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when no argument is given, though
        /// every setter here passes nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Assigned from outside; okExecute invokes it only after both validation checks pass, and
        /// a null value means OK does nothing further once validation succeeds.
        /// </summary>
        public Action CloseAction { get; set; }

        // ---------------------------------------------------------------
        // Select All toggle
        // ---------------------------------------------------------------
        private bool selectAll;
        public bool SelectAll
        {
            get => selectAll;
            // The select-all state is stored and announced before the cascade, and each cascaded
            // setter raises its own notification. Changing a single toggle later does not update
            // SelectAll. Turning it on also sets both ListAmount and ItemMRP, a pair that
            // okExecute refuses, so one of them must be cleared before OK can pass.
            set
            {
                selectAll = value;
                OnPropertyChanged(nameof(SelectAll));
                setAllToggles(value);
            }
        }

        // ---------------------------------------------------------------
        // Individual toggles
        // ---------------------------------------------------------------
        private bool listAmount;
        /// <summary>
        /// Like every individual toggle below, this setter raises PropertyChanged on each
        /// assignment, even when the value does not change.
        /// </summary>
        public bool ListAmount
        {
            get => listAmount;
            set
            {
                listAmount = value;
                OnPropertyChanged(nameof(ListAmount));
            }
        }

        private bool discount1;
        public bool Discount1
        {
            get => discount1;
            set
            {
                discount1 = value;
                OnPropertyChanged(nameof(Discount1));
            }
        }

        private bool discount2;
        public bool Discount2
        {
            get => discount2;
            set
            {
                discount2 = value;
                OnPropertyChanged(nameof(Discount2));
            }
        }

        private bool discount3;
        public bool Discount3
        {
            get => discount3;
            set
            {
                discount3 = value;
                OnPropertyChanged(nameof(Discount3));
            }
        }

        private bool discount4;
        public bool Discount4
        {
            get => discount4;
            set
            {
                discount4 = value;
                OnPropertyChanged(nameof(Discount4));
            }
        }

        private bool discount5;
        public bool Discount5
        {
            get => discount5;
            set
            {
                discount5 = value;
                OnPropertyChanged(nameof(Discount5));
            }
        }

        private bool markUp1;
        public bool MarkUp1
        {
            get => markUp1;
            set
            {
                markUp1 = value;
                OnPropertyChanged(nameof(MarkUp1));
            }
        }

        private bool markUp2;
        public bool MarkUp2
        {
            get => markUp2;
            set
            {
                markUp2 = value;
                OnPropertyChanged(nameof(MarkUp2));
            }
        }

        private bool markUp3;
        public bool MarkUp3
        {
            get => markUp3;
            set
            {
                markUp3 = value;
                OnPropertyChanged(nameof(MarkUp3));
            }
        }

        private bool markUp4;
        public bool MarkUp4
        {
            get => markUp4;
            set
            {
                markUp4 = value;
                OnPropertyChanged(nameof(MarkUp4));
            }
        }

        private bool markUp5;
        public bool MarkUp5
        {
            get => markUp5;
            set
            {
                markUp5 = value;
                OnPropertyChanged(nameof(MarkUp5));
            }
        }

        private bool taxAmount;
        public bool TaxAmount
        {
            get => taxAmount;
            set
            {
                taxAmount = value;
                OnPropertyChanged(nameof(TaxAmount));
            }
        }

        private bool itemMRP;
        public bool ItemMRP
        {
            get => itemMRP;
            set
            {
                itemMRP = value;
                OnPropertyChanged(nameof(ItemMRP));
            }
        }

        private bool surcAmount;
        public bool SurcAmount
        {
            get => surcAmount;
            set
            {
                surcAmount = value;
                OnPropertyChanged(nameof(SurcAmount));
            }
        }

        private bool addCess;
        public bool AddCess
        {
            get => addCess;
            set
            {
                addCess = value;
                OnPropertyChanged(nameof(AddCess));
            }
        }

        // ---------------------------------------------------------------
        // IsEnabled properties (controlled by CompSettings)
        // ---------------------------------------------------------------
        public bool Discount1Enabled { get; private set; }
        /// <summary>
        /// These Enabled flags, Discount1Enabled above included, have private setters that raise no
        /// PropertyChanged. They are set once in the constructor, so a binding sees only those
        /// values, and any later change made inside the class would not reach the view.
        /// </summary>
        public bool Discount2Enabled { get; private set; }
        public bool Discount3Enabled { get; private set; }
        public bool Discount4Enabled { get; private set; }
        public bool Discount5Enabled { get; private set; }
        public bool MarkUp1Enabled { get; private set; }
        public bool MarkUp2Enabled { get; private set; }
        public bool MarkUp3Enabled { get; private set; }
        public bool MarkUp4Enabled { get; private set; }
        public bool MarkUp5Enabled { get; private set; }
        public bool TaxAmountEnabled { get; private set; }
        public bool SurcAmountEnabled { get; private set; }
        public bool AddCessEnabled { get; private set; }  // CompSettings.SurchargeEnableAddCess && STSurcharge

        // ---------------------------------------------------------------
        // Commands
        // ---------------------------------------------------------------
        public ICommand OkCommand { get; set; }

        // ---------------------------------------------------------------
        // Constructor
        // ---------------------------------------------------------------
        public FrmBSMastChsViewModel()
        {
            // A single top-bar entry; its back command receives the bound parameter and uses it to
            // navigate back or close the window.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "BS Mast Chs",
                    UsedForListing = false,
                    StarSource        = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand       = new RelayCommand(backCommandExecute),
                }
            };

            // The enabled flags must be computed here because setAllToggles consults them to
            // decide which toggles select-all may touch.
            initializeEnabledStates();
            initializeCommands();
        }

        /// <summary>
        /// Each setting value is checked against fixed cases. A discount type of 3 disables all
        /// five discounts, 0 enables only Discount1, and any other value, such as 1 or 2, enables
        /// all five. Markups follow the same rule through ItemWiseMarkupType. Tax and surcharge are
        /// nested: with SalesTaxReports false both are off whatever STSurcharge holds.
        /// </summary>
        private void initializeEnabledStates()
        {
            // Discounts
            if (CompSettings.ItemWiseDiscountType == 3)
            {
                Discount1Enabled = false;
                Discount2Enabled = false;
                Discount3Enabled = false;
                Discount4Enabled = false;
                Discount5Enabled = false;
            }
            else if (CompSettings.ItemWiseDiscountType == 0)
            {
                Discount1Enabled = true;
                Discount2Enabled = false;
                Discount3Enabled = false;
                Discount4Enabled = false;
                Discount5Enabled = false;
            }
            else
            {
                Discount1Enabled = true;
                Discount2Enabled = true;
                Discount3Enabled = true;
                Discount4Enabled = true;
                Discount5Enabled = true;
            }

            // Markups
            if (CompSettings.ItemWiseMarkupType == 3)
            {
                MarkUp1Enabled = false;
                MarkUp2Enabled = false;
                MarkUp3Enabled = false;
                MarkUp4Enabled = false;
                MarkUp5Enabled = false;
            }
            else if (CompSettings.ItemWiseMarkupType == 0)
            {
                MarkUp1Enabled = true;
                MarkUp2Enabled = false;
                MarkUp3Enabled = false;
                MarkUp4Enabled = false;
                MarkUp5Enabled = false;
            }
            else
            {
                MarkUp1Enabled = true;
                MarkUp2Enabled = true;
                MarkUp3Enabled = true;
                MarkUp4Enabled = true;
                MarkUp5Enabled = true;
            }

            // Taxes
            if (!CompSettings.SalesTaxReports)
            {
                TaxAmountEnabled = false;
                SurcAmountEnabled = false;
            }
            else if (!CompSettings.STSurcharge)
            {
                TaxAmountEnabled = true;
                SurcAmountEnabled = false;
            }
            else
            {
                TaxAmountEnabled = true;
                SurcAmountEnabled = true;
            }

            // Cess
            AddCessEnabled = CompSettings.SurchargeEnableAddCess && CompSettings.STSurcharge;
        }

        private void initializeCommands()
        {
            OkCommand = new RelayCommand(okExecute);
        }

        /// <summary>
        /// The checks run in order and stop at the first failure, so at most one message is shown
        /// per click.
        /// </summary>
        private void okExecute(object obj)
        {
            // All fifteen toggles are tested, disabled ones included. A disabled toggle that
            // SetData turned on therefore satisfies this check.
            if (!ListAmount && !Discount1 && !Discount2 && !Discount3 && !Discount4 && !Discount5 &&
                !MarkUp1 && !MarkUp2 && !MarkUp3 && !MarkUp4 && !MarkUp5 &&
                !TaxAmount && !SurcAmount && !ItemMRP && !AddCess)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Select atleast one component for Bill Sundry to be applied on.",
                    "Validation");
                return;
            }

            // List amount and MRP are mutually exclusive bases. With both on, the form stays open
            // and CloseAction is not invoked.
            if (ListAmount && ItemMRP)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "List Amount and MRP Amount can not be selected simultaneously.",
                    "Validation");
                return;
            }

            // Close.
            CloseAction?.Invoke();
        }

        /// <summary>
        /// ListAmount and ItemMRP have no enable flag and are always assigned. Every other toggle
        /// changes only when its flag is true, so a disabled toggle keeps its current value. For
        /// example, with ItemWiseDiscountType 0, clearing select-all leaves Discount2 unchanged if
        /// SetData had set it.
        /// </summary>
        private void setAllToggles(bool value)
        {
            ListAmount = value;

            if (Discount1Enabled) Discount1 = value;
            if (Discount2Enabled) Discount2 = value;
            if (Discount3Enabled) Discount3 = value;
            if (Discount4Enabled) Discount4 = value;
            if (Discount5Enabled) Discount5 = value;

            if (MarkUp1Enabled) MarkUp1 = value;
            if (MarkUp2Enabled) MarkUp2 = value;
            if (MarkUp3Enabled) MarkUp3 = value;
            if (MarkUp4Enabled) MarkUp4 = value;
            if (MarkUp5Enabled) MarkUp5 = value;

            if (TaxAmountEnabled) TaxAmount = value;
            ItemMRP = value;
            if (SurcAmountEnabled) SurcAmount = value;
            if (AddCessEnabled) AddCess = value;
        }

        /// <summary>
        /// Expects the command parameter to be an element in the visual tree; any other parameter,
        /// including null, makes the command do nothing.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            if (obj is DependencyObject dependencyObject)
            {
                // Inside a navigation host with history the page goes back; otherwise the hosting
                // window, if one is found, is closed.
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(dependencyObject);
                    window?.Close();
                }
            }
        }

        /// <summary>
        /// Populates toggles from an existing BSMastDTO.
        /// </summary>
        public void SetData(BSMastDTO dto)
        {
            // Values are copied as they are, without checking the enabled flags, so a setting that
            // CompSettings disables can still arrive checked. SelectAll is not recomputed from the
            // loaded values, and a null dto throws on this first access.
            ListAmount = dto.IncludeListAmt;
            Discount1 = dto.IncludeDiscAmt1;
            Discount2 = dto.IncludeDiscAmt2;
            Discount3 = dto.IncludeDiscAmt3;
            Discount4 = dto.IncludeDiscAmt4;
            Discount5 = dto.IncludeDiscAmt5;
            MarkUp1 = dto.IncludeMarkUpAmt1;
            MarkUp2 = dto.IncludeMarkUpAmt2;
            MarkUp3 = dto.IncludeMarkUpAmt3;
            MarkUp4 = dto.IncludeMarkUpAmt4;
            MarkUp5 = dto.IncludeMarkUpAmt5;
            TaxAmount = dto.IncludeTaxAmt;
            ItemMRP = dto.IncludeMRPAmt;
            SurcAmount = dto.IncludeSTAmt;
            AddCess = dto.IncludeAddCessAmt;
        }

        /// <summary>
        /// Writes current toggle states back to a BSMastDTO.
        /// </summary>
        public void WriteToDTO(BSMastDTO dto)
        {
            // All fifteen toggles are written, disabled ones included. Note the pairing of
            // SurcAmount with IncludeSTAmt and ItemMRP with IncludeMRPAmt, which differs from the
            // toggle names.
            dto.IncludeListAmt = ListAmount;
            dto.IncludeDiscAmt1 = Discount1;
            dto.IncludeDiscAmt2 = Discount2;
            dto.IncludeDiscAmt3 = Discount3;
            dto.IncludeDiscAmt4 = Discount4;
            dto.IncludeDiscAmt5 = Discount5;
            dto.IncludeMarkUpAmt1 = MarkUp1;
            dto.IncludeMarkUpAmt2 = MarkUp2;
            dto.IncludeMarkUpAmt3 = MarkUp3;
            dto.IncludeMarkUpAmt4 = MarkUp4;
            dto.IncludeMarkUpAmt5 = MarkUp5;
            dto.IncludeTaxAmt = TaxAmount;
            dto.IncludeMRPAmt = ItemMRP;
            dto.IncludeSTAmt = SurcAmount;
            dto.IncludeAddCessAmt = AddCess;
        }
    }
}
