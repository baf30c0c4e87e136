/*
 * Backs a screen where a code is entered for each digit 0 to 9 and for the decimal point, stored
 * and read back through BarCodeService. On construction the fields are blanked and then
 * overwritten by the stored list, and the OK command writes all eleven values back in the same
 * order. The setters for Code1 to Code9 enforce a fill order: a non-blank value is refused while
 * any lower-numbered code is blank, and an error box names the first gap. Code0 and CodeDecimal
 * are never checked.
 */
using Controller.Printing.Barcode_Printing.Services;
using Presentation.Commands;
using Presentation.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmBCEncodeNumConfigViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter calls this with no
        /// argument.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string propertyName = null) { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Code properties with validation
        private string _code0;
        public string Code0
        {
            get => _code0;
            // Code0 is first in the order, so it has no earlier code to check and accepts any
            // value.
            set { _code0 = value; onPropertyChanged(); }
        }

        private string _code1;
        public string Code1
        {
            get => _code1;
            set
            {
                // Blank or whitespace values skip the check, so a code can always be cleared; with
                // codes 0 to 3 set, clearing Code1 succeeds, and after that any non-blank entry
                // for Code2 or higher is refused.
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(1))
                {
                    showSkipError(1);
                    // Returning before the field write also skips the change notification, so the
                    // field keeps its old value.
                    return;
                }
                _code1 = value;
                onPropertyChanged();
            }
        }

        private string _code2;
        public string Code2
        {
            get => _code2;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(2))
                {
                    showSkipError(2);
                    return;
                }
                _code2 = value;
                onPropertyChanged();
            }
        }

        private string _code3;
        public string Code3
        {
            get => _code3;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(3))
                {
                    showSkipError(3);
                    return;
                }
                _code3 = value;
                onPropertyChanged();
            }
        }

        private string _code4;
        public string Code4
        {
            get => _code4;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(4))
                {
                    showSkipError(4);
                    return;
                }
                _code4 = value;
                onPropertyChanged();
            }
        }

        private string _code5;
        public string Code5
        {
            get => _code5;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(5))
                {
                    showSkipError(5);
                    return;
                }
                _code5 = value;
                onPropertyChanged();
            }
        }

        private string _code6;
        public string Code6
        {
            get => _code6;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(6))
                {
                    showSkipError(6);
                    return;
                }
                _code6 = value;
                onPropertyChanged();
            }
        }

        private string _code7;
        public string Code7
        {
            get => _code7;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(7))
                {
                    showSkipError(7);
                    return;
                }
                _code7 = value;
                onPropertyChanged();
            }
        }

        private string _code8;
        public string Code8
        {
            get => _code8;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(8))
                {
                    showSkipError(8);
                    return;
                }
                _code8 = value;
                onPropertyChanged();
            }
        }

        private string _code9;
        public string Code9
        {
            get => _code9;
            set
            {
                if (!string.IsNullOrWhiteSpace(value) && !canEnterCode(9))
                {
                    showSkipError(9);
                    return;
                }
                _code9 = value;
                onPropertyChanged();
            }
        }

        private string _codeDecimal;
        public string CodeDecimal
        {
            get => _codeDecimal;
            // CodeDecimal has no order check and can be set whatever the digit codes hold.
            set { _codeDecimal = value; onPropertyChanged(); }
        }

        // Commands
        public ICommand OkCommand { get; }

        public FrmBCEncodeNumConfigViewModel()
        {
            // The top bar holds a single entry with the title, icons and a back command, with the
            // star button hidden.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Encode Numeric Data",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            OkCommand = new RelayCommand(okCommandExecute);

            // Initialize default values, then show the saved codes
            initializeDefaults();
            // Loading has to come after initializeDefaults so the stored values replace the
            // blanks; the blanks pass the setters because blank values skip the order check.
            loadCodes();
        }

        private void initializeDefaults()
        {
            Code0 = "";
            Code1 = "";
            Code2 = "";
            Code3 = "";
            Code4 = "";
            Code5 = "";
            Code6 = "";
            Code7 = "";
            Code8 = "";
            Code9 = "";
            CodeDecimal = "";
        }

        private void backCommandExecute(object obj)
        {
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        /// <summary>
        /// Saves whatever the fields hold, blanks included, and shows the confirmation only after
        /// saveCodes returns without throwing.
        /// </summary>
        private void okCommandExecute(object obj)
        {
            // Save configuration
            saveCodes();

            // Show success message
            MessageBox.Show("Codes saved successfully!",
                "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Copies the fields into an array indexed by digit and returns false at the first blank
        /// among indexes 0 to codeIndex - 1. For example, setting Code3 while only _code0 and
        /// _code2 are filled checks indexes 0, 1 and 2 and stops at 1.
        /// </summary>
        private bool canEnterCode(int codeIndex)
        {
            // Check if previous codes are filled
            var codes = new[] { _code0, _code1, _code2, _code3, _code4,
                       _code5, _code6, _code7, _code8, _code9 };

            for (int i = 0; i < codeIndex; i++)
            {
                if (string.IsNullOrWhiteSpace(codes[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Repeats the same scan and shows a message for the first blank index only, so the example
        /// above names '1'; if no earlier code is blank, nothing is shown.
        /// </summary>
        private void showSkipError(int codeIndex)
        {
            var codes = new[] { _code0, _code1, _code2, _code3, _code4,
                       _code5, _code6, _code7, _code8, _code9 };

            for (int i = 0; i < codeIndex; i++)
            {
                if (string.IsNullOrWhiteSpace(codes[i]))
                {
                    MessageBox.Show($"Code Cannot be blank. Please enter code for '{i}'",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
        }

        /// <summary>Keeps the codes (digits 0-9, then the decimal point) for the label printing to encode with.</summary>
        private void saveCodes()
        {
            // The list order, digits 0 to 9 and then the decimal code at index 10, has to match
            // the indexes loadCodes reads.
            new BarCodeService().saveEncodingCodes(new List<string> { Code0, Code1, Code2, Code3, Code4, Code5, Code6, Code7, Code8, Code9, CodeDecimal });
        }

        /// <summary>
        /// Shows the saved codes as they were kept, past the order check (a code cleared after later ones were set).
        /// </summary>
        private void loadCodes()
        {
            // The list needs at least eleven entries; a shorter one makes the List indexer throw
            // ArgumentOutOfRangeException partway through the assignments below.
            List<string> codes = new BarCodeService().loadEncodingCodes();
            // Writing the backing fields instead of the properties skips the order check and
            // raises no per-property notification.
            _code0 = codes[0]; _code1 = codes[1]; _code2 = codes[2]; _code3 = codes[3]; _code4 = codes[4];
            _code5 = codes[5]; _code6 = codes[6]; _code7 = codes[7]; _code8 = codes[8]; _code9 = codes[9];
            _codeDecimal = codes[10];
            // An empty property name tells WPF bindings that every property changed, which
            // refreshes all the fields at once.
            onPropertyChanged(string.Empty);
        }
    }
}
