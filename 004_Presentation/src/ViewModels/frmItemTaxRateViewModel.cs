/*
 * Holds the state of a form for choosing how items' tax category or HSN code are to be updated,
 * and keeps the view's show and hide flags in step through a chain of setters. Setting
 * BasisForUpdate re-raises the two mode flags, and UpdateFor recomputes IsGroupVisible. Turning
 * FilterOnHSNCode off clears FilterHSNDatewise, which in turn hides the date field. SaveCommand
 * runs validateForm, which checks fields in a fixed order and stops at the first failure with a
 * warning box; the success message appears only when every check passes. The top bar's back button
 * pops the main window's frame when it has history.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class frmItemTaxRateViewModel : ViewModelBase
    {
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// These strings must match the literals compared in IsTaxCategoryMode and IsHSNCodeMode
        /// exactly; a value outside them leaves both modes false.
        /// </summary>
        public ObservableCollection<string> BasisForUpdateList { get; set; }
        /// <summary>
        /// Entries are compared by exact text in the UpdateFor setter and in validateForm, so
        /// 'Group of Items' and 'Selected Items' must keep this spelling.
        /// </summary>
        public ObservableCollection<string> UpdateForList { get; set; }
        /// <summary>
        /// GroupList and TaxCategoryList start empty in the constructor, and nothing in this class
        /// fills them.
        /// </summary>
        public ObservableCollection<string> GroupList { get; set; }
        public ObservableCollection<string> TaxCategoryList { get; set; }

        private string _basisForUpdate;
        public string BasisForUpdate
        {
            get => _basisForUpdate;
            set
            {
                _basisForUpdate = value;
                OnPropertyChanged(nameof(BasisForUpdate));
                // Both mode flags are computed from BasisForUpdate and have no setters, so the
                // view only learns of their change through these extra notifications; for an empty
                // or unknown value both are false.
                OnPropertyChanged(nameof(IsTaxCategoryMode));
                OnPropertyChanged(nameof(IsHSNCodeMode));
            }
        }

        public bool IsTaxCategoryMode => BasisForUpdate == "Tax Category";
        public bool IsHSNCodeMode => BasisForUpdate == "HSN Code";

        private string _updateFor;
        public string UpdateFor
        {
            get => _updateFor;
            set
            {
                _updateFor = value;
                OnPropertyChanged(nameof(UpdateFor));
                // True for two of the three options; for 'All Items' or an empty string it is
                // false.
                IsGroupVisible = _updateFor == "Group of Items" || _updateFor == "Selected Items";
                OnPropertyChanged(nameof(IsGroupVisible));
            }
        }

        private string _selectGroup;
        public string SelectGroup
        {
            get => _selectGroup;
            set
            {
                _selectGroup = value;
                OnPropertyChanged(nameof(SelectGroup));
            }
        }


        private bool _isGroupVisible;
        public bool IsGroupVisible
        {
            get => _isGroupVisible;
            set
            {
                _isGroupVisible = value;
                OnPropertyChanged(nameof(IsGroupVisible));
            }
        }

        private bool _filterOnHSNCode;
        public bool FilterOnHSNCode
        {
            get => _filterOnHSNCode;
            set
            {
                _filterOnHSNCode = value;
                OnPropertyChanged(nameof(FilterOnHSNCode));
                // IsHSNCodeRowVisible only mirrors this flag, so it needs its own notification to
                // refresh the view.
                OnPropertyChanged(nameof(IsHSNCodeRowVisible));
                // Reset HSN Date-wise filter if main HSN filter is disabled
                if (!_filterOnHSNCode)
                {
                    // Assigning through the property rather than the field also raises
                    // IsDateFieldVisible, so the date input hides together with the HSN row;
                    // HSNCodeToFilter and FilterDate keep whatever text they held.
                    FilterHSNDatewise = false;
                }
            }
        }

        public bool IsHSNCodeRowVisible => FilterOnHSNCode;


        // HSN Code field (only visible when Filter On HSN Code is enabled)
        private string _hsnCodeToFilter;
        public string HSNCodeToFilter
        {
            get => _hsnCodeToFilter;
            set
            {
                _hsnCodeToFilter = value;
                OnPropertyChanged(nameof(HSNCodeToFilter));
            }
        }

        // HSN Date-wise filter (only visible when Filter On HSN Code is enabled)
        private bool _filterHSNDatewise;
        public bool FilterHSNDatewise
        {
            get => _filterHSNDatewise;
            set
            {
                _filterHSNDatewise = value;
                OnPropertyChanged(nameof(FilterHSNDatewise));
                OnPropertyChanged(nameof(IsDateFieldVisible));
            }
        }

        public bool IsDateFieldVisible => FilterHSNDatewise;

        // Date for HSN field (only visible when Filter HSN Date-wise is enabled)
        private string _filterDate;
        public string FilterDate
        {
            get => _filterDate;
            set
            {
                _filterDate = value;
                OnPropertyChanged(nameof(FilterDate));
            }
        }

        private string _specifyTaxCategory;
        public string SpecifyTaxCategory
        {
            get => _specifyTaxCategory;
            set
            {
                _specifyTaxCategory = value;
                OnPropertyChanged(nameof(SpecifyTaxCategory));
            }
        }

        private string _specifyHSNCode;
        public string SpecifyHSNCode
        {
            get => _specifyHSNCode;
            set
            {
                _specifyHSNCode = value;
                OnPropertyChanged(nameof(SpecifyHSNCode));
            }
        }

        private string _newHSNCode;
        public string NewHSNCode
        {
            get => _newHSNCode;
            set
            {
                _newHSNCode = value;
                OnPropertyChanged(nameof(NewHSNCode));
            }
        }

        public ICommand SaveCommand { get; }

        public frmItemTaxRateViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Update Item Tax Category",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };

            BasisForUpdateList = new ObservableCollection<string>
            {
                "Tax Category",
                "HSN Code"
            };

            UpdateForList = new ObservableCollection<string>
            {
                "All Items",
                "Group of Items",
                "Selected Items"
            };

            GroupList = new ObservableCollection<string>();
            TaxCategoryList = new ObservableCollection<string>();

            // Setting properties rather than fields runs each setter, so the derived flags start
            // consistent: an empty BasisForUpdate leaves both modes false and an empty UpdateFor
            // leaves the group field hidden.
            BasisForUpdate = "";
            UpdateFor = "";
            SelectGroup = "";
            FilterOnHSNCode = false;
            HSNCodeToFilter = "";
            FilterHSNDatewise = false;
            FilterDate = "";
            SpecifyTaxCategory = "";
            SpecifyHSNCode = "";
            NewHSNCode = "";
            IsGroupVisible = false;

            SaveCommand = new RelayCommand(executeSave);
        }

        private void executeBackCommand()
        {
            // Does nothing when the main window is not a MainWindow or its frame has no back
            // history.
            if (Application.Current.MainWindow is MainWindow mainWindow && mainWindow.MainFrame.NavigationService.CanGoBack)
            {
                mainWindow.MainFrame.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Checks run in this order, and the first failure shows one warning and returns false, so
        /// each save attempt shows at most one message. The tax category is required whenever HSN
        /// Code mode is off, including while no basis has been chosen and BasisForUpdate is still
        /// empty.
        /// </summary>
        private bool validateForm()
        {
            // Validate Specify Tax Category
            if (!IsHSNCodeMode && string.IsNullOrWhiteSpace(SpecifyTaxCategory))
            {
                // This check is skipped in HSN Code mode, where no tax category is entered.
                MessageBox.Show("Invalid Tax Category", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Validate HSN Date-wise filter
            if (FilterHSNDatewise)
            {
                // Date checks apply only while the date-wise filter is on; because turning off
                // FilterOnHSNCode clears that flag, a leftover FilterDate is ignored then.
                if (string.IsNullOrWhiteSpace(FilterDate))
                {
                    MessageBox.Show("Please enter a date for HSN Date-wise filter", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // Check if date is within financial year
                if (DateTime.TryParseExact(FilterDate, "dd-MM-yyyy", null, System.Globalization.DateTimeStyles.None, out DateTime parsedDate))
                {
                    // The parse uses the exact dd-MM-yyyy pattern with the current culture, so
                    // '5-4-2025' or '2025-04-05' fail and reach the format message below. A parsed
                    // date carries midnight as its time, so both bounds count as inside: 01-04 of
                    // the start year and 31-03 of the end year pass.
                    DateTime fyStart = getFinancialYearStart();
                    DateTime fyEnd = getFinancialYearEnd();

                    if (parsedDate < fyStart || parsedDate > fyEnd)
                    {
                        MessageBox.Show("Date For HSN is going out of Financial Year", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show("Invalid date format. Please use DD-MM-YYYY", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // Validate Group selection
            if (UpdateFor == "Group of Items" && string.IsNullOrWhiteSpace(SelectGroup))
            {
                MessageBox.Show("Please select a group", "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            // Reaching here means every applicable check passed. With 'Selected Items' an empty
            // SelectGroup is accepted, even though the group field is shown for that option.
            return true;
        }

        /// <summary>
        /// The financial year runs from 1 April to 31 March. If today falls in February 2025 (month
        /// 2 &lt; 4), the start is 1 April 2024; if today falls in May 2025, the start is 1 April
        /// 2025.
        /// </summary>
        private DateTime getFinancialYearStart()
        {
            DateTime today = DateTime.Today;
            int year = today.Month >= 4 ? today.Year : today.Year - 1;
            return new DateTime(year, 4, 1);
        }

        /// <summary>
        /// Mirrors the start: February 2025 gives 31 March 2025 and May 2025 gives 31 March 2026,
        /// so the pair always spans the financial year containing today.
        /// </summary>
        private DateTime getFinancialYearEnd()
        {
            DateTime today = DateTime.Today;
            int year = today.Month >= 4 ? today.Year + 1 : today.Year;
            return new DateTime(year, 3, 31);
        }

        private void executeSave()
        {
            if (!validateForm())
                return;

            MessageBox.Show("Save successful!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
