/*
 * Supports a grid editor for voucher optional fields, where each row holds a field name, a type,
 * and two settings whose relevance depends on the type. Changing a row's type clears the settings
 * that no longer apply and notifies the view so it can re-evaluate which cells are editable. The
 * main view model starts with an empty rows collection, offers the option lists for the type and
 * Y/N dropdowns, and has a save command that runs validateAll. validateAll walks the rows in
 * order, skips rows that are entirely blank, and applies four checks to each row in a fixed
 * sequence. It stops at the first failure and shows a warning box. The back button raises
 * CloseRequested.
 */
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    // ── Grid Row Model ────────────────────────────────────────────────
    public class VoucherOptionalFieldRow : ViewModelBase
    {
        /// <summary>
        /// Not read by the validation below, which identifies rows by their position in GridRows.
        /// </summary>
        private int _sn;
        public int SN
        {
            get => _sn;
            set => SetProperty(ref _sn, value);
        }

        private string _fieldName;
        public string FieldName
        {
            get => _fieldName;
            set => SetProperty(ref _fieldName, value);
        }

        private string _type;
        public string Type
        {
            get => _type;
            // The clears run after SetProperty, even when the value is unchanged. Example:
            // "Numeric" to "Text" clears DecimalPlaces and keeps MaintainMasterDatabase. "Date"
            // clears both settings. A null type clears DecimalPlaces only.
            set
            {
                SetProperty(ref _type, value);
                // clear decimal places if type is not Numeric
                if (value != "Numeric") DecimalPlaces = "";
                // clear maintain master db if type is Numeric or Date
                if (value == "Numeric" || value == "Date")
                    MaintainMasterDatabase = "";
                // The two enabled flags are computed and have no setters of their own, so bindings
                // to them would not refresh without these explicit notifications.
                OnPropertyChanged(nameof(IsDecimalPlacesEnabled));
                OnPropertyChanged(nameof(IsMaintainMasterDbEnabled));
            }
        }

        private string _decimalPlaces;
        public string DecimalPlaces
        {
            get => _decimalPlaces;
            set => SetProperty(ref _decimalPlaces, value);
        }

        private string _maintainMasterDatabase;
        public string MaintainMasterDatabase
        {
            get => _maintainMasterDatabase;
            set => SetProperty(ref _maintainMasterDatabase, value);
        }

        // Decimal Places enabled only when Type == Numeric
        public bool IsDecimalPlacesEnabled => Type == "Numeric";

        // Maintain Master DB enabled only when Type == Text or Y/N
        public bool IsMaintainMasterDbEnabled =>
            Type == "Text" || Type == "Y/N";
    }

    // ── Main ViewModel ────────────────────────────────────────────────
    public class Config_VchOFViewModel : ViewModelBase
    {
        // ── Top Menu ──────────────────────────────────────────────────
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Grid ─────────────────────────────────────────────────────
        private ObservableCollection<VoucherOptionalFieldRow> _gridRows;
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged, so a view bound to GridRows picks
        /// up the new instance.
        /// </summary>
        public ObservableCollection<VoucherOptionalFieldRow> GridRows
        {
            get => _gridRows;
            set => SetProperty(ref _gridRows, value);
        }

        // ── Commands ──────────────────────────────────────────────────
        public ICommand SaveCommand { get; }

        // ── Close event ───────────────────────────────────────────────
        public event EventHandler CloseRequested;

        // ── Constructor ───────────────────────────────────────────────
        public Config_VchOFViewModel()
        {
            // Top Menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // A single top menu entry whose back arrow is wired to backCommandExecute.
                    TitleText          = "Voucher Op. Fields Conf.",
                    UsedForListing     = false,
                    StarSource         = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource  = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource      = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand        = new RelayCommand(backCommandExecute)
                }
            };

            // Grid rows
            GridRows = new ObservableCollection<VoucherOptionalFieldRow>();

            // Save runs validation only; each failed check reports itself through a message box.
            SaveCommand = new RelayCommand(_ => onSave());
        }

        // ── Type Options ──────────────────────────────────────────────
        public List<string> TypeOptions { get; } = new List<string>
        {
            "Text", "Numeric", "Date", "Y/N"
        };

        /// <summary>
        /// These match the only two values that validateMaintainMasterDb accepts.
        /// </summary>
        public List<string> MaintainMasterDbOptions { get; } = new List<string>
        {
            "Y", "N"
        };

        // ── Validation ────────────────────────────────────────────────
        private bool validateFieldName(VoucherOptionalFieldRow row, int rowNumber, out string errorMessage)
        {
            errorMessage = string.Empty;

            // A blank name is allowed only if the rest of the row is blank too. validateAll
            // already skips fully blank rows, so any row that reaches this check with a blank name
            // fails. Example: Type "Date" with no name gives "Blank Field Name (No.-3)" for the
            // third row.
            if (string.IsNullOrWhiteSpace(row.FieldName))
            {
                // Check if any other field in this row is filled
                if (!string.IsNullOrWhiteSpace(row.Type) ||
                    !string.IsNullOrWhiteSpace(row.DecimalPlaces) ||
                    !string.IsNullOrWhiteSpace(row.MaintainMasterDatabase))
                {
                    errorMessage = $"Blank Field Name (No.-{rowNumber})";
                    return false;
                }
            }
            else
            {
                // Counts every character, spaces included. A 21-character name fails here before
                // the character check runs.
                if (row.FieldName.Length > 20)
                {
                    errorMessage = $"Field Name cannot exceed 20 characters (Row No.-{rowNumber})";
                    return false;
                }

                if (!isAlphanumeric(row.FieldName))
                {
                    errorMessage = $"Field Name must be alphanumeric (Row No.-{rowNumber})";
                    return false;
                }
            }

            return true;
        }

        private bool validateRowNotBlank(VoucherOptionalFieldRow row, int rowNumber, out string errorMessage)
        {
            errorMessage = string.Empty;

            // If field name is filled, type must also be filled
            if (!string.IsNullOrWhiteSpace(row.FieldName) && string.IsNullOrWhiteSpace(row.Type))
            {
                // A row with a name but no type is reported as blank. Because the name check runs
                // first, a row with only a type set never gets this far.
                errorMessage = $"Row No.-{rowNumber} is blank";
                return false;
            }

            return true;
        }

        private bool validateDecimalPlaces(VoucherOptionalFieldRow row, int rowNumber, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Only Numeric rows are checked. For other types, the Type setter has already cleared
            // DecimalPlaces.
            if (row.Type == "Numeric")
            {
                if (string.IsNullOrWhiteSpace(row.DecimalPlaces))
                {
                    // Validation writes back to the row: a blank value on a Numeric row becomes
                    // "0", and the grid shows the change.
                    row.DecimalPlaces = "0";
                    return true;
                }

                // int.TryParse with default styles allows surrounding whitespace and a sign. "+3"
                // passes, while "-1", "10" and "2.5" fail.
                if (!int.TryParse(row.DecimalPlaces, out int dp) || dp < 0 || dp > 9)
                {
                    errorMessage = $"Decimal Places must be between 0 and 9 (Row No.-{rowNumber})";
                    return false;
                }
            }

            return true;
        }

        private bool validateMaintainMasterDb(VoucherOptionalFieldRow row, int rowNumber, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Blank, Numeric and Date types skip the check. For Text and Y/N types, a blank
            // setting is allowed, but anything other than exactly "Y" or "N" fails, including
            // lowercase "y".
            if (!string.IsNullOrWhiteSpace(row.Type) &&
                row.Type != "Numeric" &&
                row.Type != "Date")
            {
                if (!string.IsNullOrWhiteSpace(row.MaintainMasterDatabase) &&
                    row.MaintainMasterDatabase != "Y" &&
                    row.MaintainMasterDatabase != "N")
                {
                    errorMessage = $"Maintain Master Database must be Y or N (Row No.-{rowNumber})";
                    return false;
                }
            }

            return true;
        }

        private bool isAlphanumeric(string value)
        {
            // Empty input counts as valid, although validateFieldName calls this only for names
            // that are not blank.
            if (string.IsNullOrEmpty(value)) return true;
            foreach (char c in value)
            {
                // Letters, digits, spaces and underscores are allowed, and char.IsLetterOrDigit
                // accepts non-Latin letters as well. "Qty_2 A" passes, while "Qty-2" fails at the
                // hyphen.
                if (!char.IsLetterOrDigit(c) && c != ' ' && c != '_')
                    return false;
            }
            return true;
        }

        private bool validateAll()
        {
            // Only the first failing row is reported, and rows after it are not checked on this
            // pass.
            for (int i = 0; i < GridRows.Count; i++)
            {
                var row = GridRows[i];
                // Row numbers in messages are 1-based, so GridRows[0] is reported as No.-1.
                int rowNumber = i + 1;

                // Skip completely blank rows
                if (string.IsNullOrWhiteSpace(row.FieldName) &&
                    string.IsNullOrWhiteSpace(row.Type) &&
                    string.IsNullOrWhiteSpace(row.DecimalPlaces) &&
                    string.IsNullOrWhiteSpace(row.MaintainMasterDatabase))
                    continue;

                // The order of checks decides which message a user sees when a row breaks several
                // rules. The decimal check also fills in "0", so it runs only for rows whose name
                // and type have already passed.
                if (!validateFieldName(row, rowNumber, out string err))
                {
                    MessageBox.Show(err, "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                if (!validateRowNotBlank(row, rowNumber, out err))
                {
                    MessageBox.Show(err, "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                if (!validateDecimalPlaces(row, rowNumber, out err))
                {
                    MessageBox.Show(err, "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                if (!validateMaintainMasterDb(row, rowNumber, out err))
                {
                    MessageBox.Show(err, "Validation Error",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            // Reached only when every non-blank row passes all four checks.
            return true;
        }

        // ── Button Handlers ───────────────────────────────────────────
        private void backCommandExecute(object obj)
        {
            // Closing depends on the view subscribing. With no subscriber, nothing happens.
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        private void onSave()
        {
            // The warning box, if any, comes from validateAll itself. On success, a Numeric row
            // may now show "0" decimal places.
            validateAll();
        }
    }
}
