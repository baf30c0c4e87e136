/*
 * Holds the page-layout settings of one report, or of one format of it, as bindable string
 * properties. Toggles hold "Y" or "N", and choice fields hold a string offered by a fixed list.
 * The constructor sets defaults and then calls PageSetupValues.Load. The save command runs
 * validateForm and, only if it passes, calls PageSetupValues.Save with the same report id and
 * format name. Per-field rules live in the IDataErrorInfo indexer, which bound controls query
 * again when a property raises a change; validateForm reuses that indexer to gather errors into
 * one message box. Other commands go back, open printer settings for the same report and format,
 * and pick a file path.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Views.Reports;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Media;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View model for the page settings screen of the sales invoice, or of the format of a report the
    /// format configuration screen opens it for. Every field is held as a string,
    /// toggles as "Y" or "N", so the view can bind text boxes and choice lists directly and
    /// validation decides what counts as a number.
    /// </summary>
    public class Config_PRRep3ViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Raised by every property setter so that WPF bindings refresh the control and query the
        /// indexer again for that property's error text.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is given, but every
        /// setter here passes nameof explicitly, so a rename keeps the notification name in step.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Error Validation
        /// <summary>
        /// Always null, so no form-wide error is ever reported through this member; all messages
        /// come from the indexer below, and the setters raising a change for Error only prompt a
        /// re-query.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Returns the error text for one property, or null when it is valid. A name not in the
        /// switch, such as a toggle or a choice field, always yields null. Example: NoOfLinesHeader
        /// = "abc" gives "No. of lines for Header must be a valid number".
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(NoOfLinesHeader):
                        result = validateNumericField(NoOfLinesHeader, "No. of lines for Header");
                        break;
                    case nameof(Footer):
                        result = validateStringField(Footer, "Footer", 50);
                        break;
                    case nameof(MaxItemEntries):
                        result = validateNumericField(MaxItemEntries, "Maximum Item entries");
                        break;
                    case nameof(FileExtension):
                        result = validateFileExtension(FileExtension);
                        break;
                    case nameof(NoOfLinesBody):
                        result = validateNumericField(NoOfLinesBody, "No. of lines for body");
                        break;
                    case nameof(NoOfDocsPerPage):
                        result = validateNumericField(NoOfDocsPerPage, "No. of Documents Per page");
                        break;
                    case nameof(LinesToSkipTop):
                        result = validateNumericField(LinesToSkipTop, "No. of lines to skip from Top");
                        break;
                    case nameof(LinesToSkipAfterGroup):
                        result = validateNumericField(LinesToSkipAfterGroup, "No. of Lines to Skip after each group");
                        break;
                    case nameof(Password):
                        result = validatePassword(Password);
                        break;
                    case nameof(ConfirmPassword):
                        result = validateConfirmPassword(ConfirmPassword);
                        break;
                    case nameof(SpecifyName):
                        result = validateStringField(SpecifyName, "Specify Name", 50);
                        break;
                    case nameof(FilePath):
                        result = validateFilePath(FilePath);
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// A blank value passes, so every numeric field is optional. int.TryParse also rejects
        /// decimals and values beyond Int32, so "1.5" and "99999999999" fail as not a number. "-3"
        /// parses and then fails the sign check, while "0" passes.
        /// </summary>
        private string validateNumericField(string value, string fieldName)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            if (!int.TryParse(value, out int numValue))
                return $"{fieldName} must be a valid number";

            if (numValue < 0)
                return $"{fieldName} cannot be negative";

            return null;
        }

        /// <summary>
        /// A null, empty or whitespace-only value passes. Length counts UTF-16 characters, so with
        /// maxLength 50 a 51-character footer fails and a 50-character one passes.
        /// </summary>
        private string validateStringField(string value, string fieldName, int maxLength)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            if (value.Length > maxLength)
                return $"{fieldName} cannot exceed {maxLength} characters";

            return null;
        }

        /// <summary>
        /// The dot counts toward the length limit, so ".pdf" passes, "pdf" fails the dot check, and
        /// a dot plus ten letters (11 characters) fails the length check.
        /// </summary>
        private string validateFileExtension(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            if (!value.StartsWith("."))
                return "File Extension must start with a dot (.)";

            if (value.Length > 10)
                return "File Extension cannot exceed 10 characters";

            return null;
        }

        /// <summary>
        /// Only the exact string "Y" turns the check on, so "y" or null leaves the password
        /// optional; a whitespace-only password counts as missing.
        /// </summary>
        private string validatePassword(string value)
        {
            if (PasswordRequired == "Y" && string.IsNullOrWhiteSpace(value))
                return "Password is required";

            return null;
        }

        /// <summary>
        /// Runs only when PasswordRequired is "Y". It first demands a non-blank value, then an
        /// exact, case-sensitive match with Password, so "abc" and "abc " do not match.
        /// </summary>
        private string validateConfirmPassword(string value)
        {
            if (PasswordRequired == "Y")
            {
                if (string.IsNullOrWhiteSpace(value))
                    return "Confirm Password is required";

                if (value != Password)
                    return "Passwords do not match";
            }

            return null;
        }

        /// <summary>
        /// A blank path passes; otherwise at most 255 characters are allowed, and the path is not
        /// checked for existence or valid characters.
        /// </summary>
        private string validateFilePath(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            if (value.Length > 255)
                return "File path cannot exceed 255 characters";

            return null;
        }

        /// <summary>
        /// Runs the indexer for ten fields in a fixed order and joins each non-empty message with a
        /// newline, so the box lists failures in that order. A failing field's indexer is evaluated
        /// twice: once for the test and once for the text.
        /// </summary>
        private bool validateForm()
        {
            bool isValid = true;
            string errorMessages = "";

            if (!string.IsNullOrEmpty(this[nameof(NoOfLinesHeader)]))
            {
                errorMessages += this[nameof(NoOfLinesHeader)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(MaxItemEntries)]))
            {
                errorMessages += this[nameof(MaxItemEntries)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(NoOfLinesBody)]))
            {
                errorMessages += this[nameof(NoOfLinesBody)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(NoOfDocsPerPage)]))
            {
                errorMessages += this[nameof(NoOfDocsPerPage)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(LinesToSkipTop)]))
            {
                errorMessages += this[nameof(LinesToSkipTop)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(LinesToSkipAfterGroup)]))
            {
                errorMessages += this[nameof(LinesToSkipAfterGroup)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(Password)]))
            {
                errorMessages += this[nameof(Password)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(ConfirmPassword)]))
            {
                errorMessages += this[nameof(ConfirmPassword)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(FileExtension)]))
            {
                errorMessages += this[nameof(FileExtension)] + "\n";
                isValid = false;
            }

            if (!string.IsNullOrEmpty(this[nameof(FilePath)]))
            {
                errorMessages += this[nameof(FilePath)] + "\n";
                isValid = false;
            }

            // The box appears only when at least one field failed; TrimEnd removes the newline
            // after the last message so no blank line trails it.
            if (!isValid)
            {
                MessageBox.Show(errorMessages.TrimEnd('\n'), "Validation Error",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            return isValid;
        }
        #endregion

        #region Properties
        // Invoice: Non-Editable (N) - FI1
        private string _invoice;
        /// <summary>
        /// Built in initializeTopMenu during construction; it carries the title text, icons and the
        /// back command for the top bar.
        /// </summary>
        public TopBarMenuMasterViewModel TopMenu { get; set; }
        /// <summary>
        /// Set to "N" by initializeDefaults; it has no validation rule and raises only its own
        /// change.
        /// </summary>
        public string Invoice
        {
            get => _invoice;
            set
            {
                _invoice = value;
                onPropertyChanged(nameof(Invoice));
            }
        }

        // No. Of Lines for Header: Numeric - FI3
        private string _noOfLinesHeader;
        /// <summary>
        /// The numeric and length-checked properties also raise a change for Error, in addition to
        /// their own name.
        /// </summary>
        public string NoOfLinesHeader
        {
            get => _noOfLinesHeader;
            set
            {
                _noOfLinesHeader = value;
                onPropertyChanged(nameof(NoOfLinesHeader));
                onPropertyChanged(nameof(Error));
            }
        }

        // Footer: Alphanumeric, Max 50 - FI4
        private string _footer;
        public string Footer
        {
            get => _footer;
            set
            {
                _footer = value;
                onPropertyChanged(nameof(Footer));
                onPropertyChanged(nameof(Error));
            }
        }

        // Eject Invoice: Toggle (Y/N) - FI5
        private string _ejectInvoice;
        /// <summary>
        /// Toggle properties have no validation, so any string is stored; initializeDefaults sets
        /// each of them to "N".
        /// </summary>
        public string EjectInvoice
        {
            get => _ejectInvoice;
            set
            {
                _ejectInvoice = value;
                onPropertyChanged(nameof(EjectInvoice));
            }
        }

        // Print Page No: Toggle (Y/N) - FI6
        private string _printPageNo;
        public string PrintPageNo
        {
            get => _printPageNo;
            set
            {
                _printPageNo = value;
                onPropertyChanged(nameof(PrintPageNo));
            }
        }

        // Print Outer Box: Toggle (Y/N) - FI7
        private string _printOuterBox;
        public string PrintOuterBox
        {
            get => _printOuterBox;
            set
            {
                _printOuterBox = value;
                onPropertyChanged(nameof(PrintOuterBox));
            }
        }

        // Set Printer Config: Toggle (Y/N) - FI8
        private string _setPrinterConfig;
        public string SetPrinterConfig
        {
            get => _setPrinterConfig;
            set
            {
                _setPrinterConfig = value;
                onPropertyChanged(nameof(SetPrinterConfig));
            }
        }

        // Enable Item Grouping: Toggle (Y/N) - FI9
        private string _enableItemGrouping;
        public string EnableItemGrouping
        {
            get => _enableItemGrouping;
            set
            {
                _enableItemGrouping = value;
                onPropertyChanged(nameof(EnableItemGrouping));
            }
        }

        // Action after Group: Alphanumeric - FI10
        private string _actionAfterGroup;
        /// <summary>
        /// Choice properties have no validation; the matching *List collection supplies the entries
        /// the view offers, but the setter accepts any string.
        /// </summary>
        public string ActionAfterGroup
        {
            get => _actionAfterGroup;
            set
            {
                _actionAfterGroup = value;
                onPropertyChanged(nameof(ActionAfterGroup));
            }
        }

        // Repeat After Group 1: Alphanumeric - FI11
        private string _repeatAfterGroup1;
        public string RepeatAfterGroup1
        {
            get => _repeatAfterGroup1;
            set
            {
                _repeatAfterGroup1 = value;
                onPropertyChanged(nameof(RepeatAfterGroup1));
            }
        }

        // Repeat After Group 2: Alphanumeric - FI12
        private string _repeatAfterGroup2;
        public string RepeatAfterGroup2
        {
            get => _repeatAfterGroup2;
            set
            {
                _repeatAfterGroup2 = value;
                onPropertyChanged(nameof(RepeatAfterGroup2));
            }
        }

        // Print second format: Alphanumeric - FI13
        private string _printSecondFormat;
        public string PrintSecondFormat
        {
            get => _printSecondFormat;
            set
            {
                _printSecondFormat = value;
                onPropertyChanged(nameof(PrintSecondFormat));
            }
        }

        // Maximum Item entries: Numeric - FI14
        private string _maxItemEntries;
        public string MaxItemEntries
        {
            get => _maxItemEntries;
            set
            {
                _maxItemEntries = value;
                onPropertyChanged(nameof(MaxItemEntries));
                onPropertyChanged(nameof(Error));
            }
        }

        // Print Zero Amount Items: Toggle (Y/N) - FI15
        private string _printZeroAmountItems;
        public string PrintZeroAmountItems
        {
            get => _printZeroAmountItems;
            set
            {
                _printZeroAmountItems = value;
                onPropertyChanged(nameof(PrintZeroAmountItems));
            }
        }

        // Print Non Impact Bill Sundries: Toggle (Y/N) - FI16
        private string _printNonImpactBillSundries;
        public string PrintNonImpactBillSundries
        {
            get => _printNonImpactBillSundries;
            set
            {
                _printNonImpactBillSundries = value;
                onPropertyChanged(nameof(PrintNonImpactBillSundries));
            }
        }

        // Password Required: Toggle (Y/N) - FI17
        private string _passwordRequired;
        /// <summary>
        /// Raising Password and ConfirmPassword makes bound controls re-query the indexer, so
        /// "required" errors appear or clear as soon as the toggle changes, without retyping.
        /// </summary>
        public string PasswordRequired
        {
            get => _passwordRequired;
            set
            {
                _passwordRequired = value;
                onPropertyChanged(nameof(PasswordRequired));
                onPropertyChanged(nameof(Password));
                onPropertyChanged(nameof(ConfirmPassword));
            }
        }

        // Nature of Format: Alphanumeric - FI18
        private string _natureOfFormat;
        public string NatureOfFormat
        {
            get => _natureOfFormat;
            set
            {
                _natureOfFormat = value;
                onPropertyChanged(nameof(NatureOfFormat));
            }
        }

        // File Name: Alphanumeric - FI19
        private string _fileName;
        public string FileName
        {
            get => _fileName;
            set
            {
                _fileName = value;
                onPropertyChanged(nameof(FileName));
            }
        }

        // File Extension: Alphanumeric, Max 10 - FI20
        private string _fileExtension;
        public string FileExtension
        {
            get => _fileExtension;
            set
            {
                _fileExtension = value;
                onPropertyChanged(nameof(FileExtension));
                onPropertyChanged(nameof(Error));
            }
        }

        // Packing List: Toggle (Y/N) - FI21
        private string _packingList;
        public string PackingList
        {
            get => _packingList;
            set
            {
                _packingList = value;
                onPropertyChanged(nameof(PackingList));
            }
        }

        // No. Of Lines for Body: Numeric - FI22
        private string _noOfLinesBody;
        public string NoOfLinesBody
        {
            get => _noOfLinesBody;
            set
            {
                _noOfLinesBody = value;
                onPropertyChanged(nameof(NoOfLinesBody));
                onPropertyChanged(nameof(Error));
            }
        }

        // Use Full Body Space: Toggle (Y/N) - FI23
        private string _useFullBodySpace;
        public string UseFullBodySpace
        {
            get => _useFullBodySpace;
            set
            {
                _useFullBodySpace = value;
                onPropertyChanged(nameof(UseFullBodySpace));
            }
        }

        // No. Of Docs Per Page: Numeric - FI24
        private string _noOfDocsPerPage;
        public string NoOfDocsPerPage
        {
            get => _noOfDocsPerPage;
            set
            {
                _noOfDocsPerPage = value;
                onPropertyChanged(nameof(NoOfDocsPerPage));
                onPropertyChanged(nameof(Error));
            }
        }

        // Printing Style: Alphanumeric - FI25
        private string _printingStyle;
        public string PrintingStyle
        {
            get => _printingStyle;
            set
            {
                _printingStyle = value;
                onPropertyChanged(nameof(PrintingStyle));
            }
        }

        // No. Of Lines to Skip From Top: Numeric - FI26
        private string _linesToSkipTop;
        public string LinesToSkipTop
        {
            get => _linesToSkipTop;
            set
            {
                _linesToSkipTop = value;
                onPropertyChanged(nameof(LinesToSkipTop));
                onPropertyChanged(nameof(Error));
            }
        }

        // Enable Double Item Body: Toggle (Y/N) - FI27
        private string _enableDoubleItemBody;
        public string EnableDoubleItemBody
        {
            get => _enableDoubleItemBody;
            set
            {
                _enableDoubleItemBody = value;
                onPropertyChanged(nameof(EnableDoubleItemBody));
            }
        }

        // Basis for Grouping: Alphanumeric - FI28
        private string _basisForGrouping;
        public string BasisForGrouping
        {
            get => _basisForGrouping;
            set
            {
                _basisForGrouping = value;
                onPropertyChanged(nameof(BasisForGrouping));
            }
        }

        // No. of Lines to Skip after Each Group Item: Numeric - FI29
        private string _linesToSkipAfterGroup;
        public string LinesToSkipAfterGroup
        {
            get => _linesToSkipAfterGroup;
            set
            {
                _linesToSkipAfterGroup = value;
                onPropertyChanged(nameof(LinesToSkipAfterGroup));
                onPropertyChanged(nameof(Error));
            }
        }

        // Reset Item Sr. No.: Toggle (Y/N) - FI30
        private string _resetItemSrNo;
        public string ResetItemSrNo
        {
            get => _resetItemSrNo;
            set
            {
                _resetItemSrNo = value;
                onPropertyChanged(nameof(ResetItemSrNo));
            }
        }

        // Select Format Name: Alphanumeric - FI31
        private string _selectFormatName;
        public string SelectFormatName
        {
            get => _selectFormatName;
            set
            {
                _selectFormatName = value;
                onPropertyChanged(nameof(SelectFormatName));
            }
        }

        // Club Packaging Details: Toggle (Y/N) - FI32
        private string _clubPackagingDetails;
        public string ClubPackagingDetails
        {
            get => _clubPackagingDetails;
            set
            {
                _clubPackagingDetails = value;
                onPropertyChanged(nameof(ClubPackagingDetails));
            }
        }

        // Print Zero Amount Bill Sundries: Toggle (Y/N) - FI33
        private string _printZeroAmountBillSundries;
        public string PrintZeroAmountBillSundries
        {
            get => _printZeroAmountBillSundries;
            set
            {
                _printZeroAmountBillSundries = value;
                onPropertyChanged(nameof(PrintZeroAmountBillSundries));
            }
        }

        // Print Footer on Last Page: Toggle (Y/N) - FI34
        private string _printFooterOnLastPage;
        public string PrintFooterOnLastPage
        {
            get => _printFooterOnLastPage;
            set
            {
                _printFooterOnLastPage = value;
                onPropertyChanged(nameof(PrintFooterOnLastPage));
            }
        }

        // Password: Alphanumeric - FI35
        private string _password;
        /// <summary>
        /// Also raises ConfirmPassword, because the mismatch check compares against this value;
        /// editing the first box then updates the confirm box's error at once.
        /// </summary>
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                onPropertyChanged(nameof(Password));
                onPropertyChanged(nameof(ConfirmPassword));
                onPropertyChanged(nameof(Error));
            }
        }

        // Confirm Password: Alphanumeric - FI36
        private string _confirmPassword;
        /// <summary>
        /// Raises only its own change and Error; the indexer compares it with Password on each
        /// query.
        /// </summary>
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                _confirmPassword = value;
                onPropertyChanged(nameof(ConfirmPassword));
                onPropertyChanged(nameof(Error));
            }
        }

        // Specify Name: Alphanumeric - FI37
        private string _specifyName;
        public string SpecifyName
        {
            get => _specifyName;
            set
            {
                _specifyName = value;
                onPropertyChanged(nameof(SpecifyName));
                onPropertyChanged(nameof(Error));
            }
        }

        // File Path: Alphanumeric, Max 255 - FI38
        private string _filePath;
        /// <summary>
        /// Also set by browseExecute from the file dialog, which raises the same notifications as
        /// typing.
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                _filePath = value;
                onPropertyChanged(nameof(FilePath));
                onPropertyChanged(nameof(Error));
            }
        }
        #endregion

        #region Dropdown Collections
        /// <summary>
        /// Filled once in initializeCollections with fixed entries; the public setters let a caller
        /// swap a whole list, but the view would not see that, since these properties raise no
        /// change.
        /// </summary>
        public ObservableCollection<string> ActionAfterGroupList { get; set; }
        public ObservableCollection<string> RepeatAfterGroup1List { get; set; }
        public ObservableCollection<string> RepeatAfterGroup2List { get; set; }
        public ObservableCollection<string> PrintSecondFormatList { get; set; }
        public ObservableCollection<string> NatureOfFormatList { get; set; }
        public ObservableCollection<string> FileNameList { get; set; }
        public ObservableCollection<string> PrintingStyleList { get; set; }
        public ObservableCollection<string> BasisForGroupingList { get; set; }
        public ObservableCollection<string> SelectFormatNameList { get; set; }
        #endregion

        #region Commands
        /// <summary>
        /// Assigned once in initializeCommands during construction.
        /// </summary>
        public ICommand SaveCommand { get; set; }
        public ICommand PrinterConfigCommand { get; set; }
        public ICommand BrowseCommand { get; set; }
        #endregion

        /// <summary>
        /// Opens the sales-invoice page settings with no format name and a fixed title.
        /// </summary>
        public Config_PRRep3ViewModel() : this(PAGE_SETUP_REP_ID, null, "Sales Invoice Page Settings")
        {
        }

        /// <summary>The page settings of the report's format (formatName), or of the report itself when it is null.</summary>
        public Config_PRRep3ViewModel(int repId, string formatName, string titleText)
        {
            // Fields are stored first because initializeTopMenu reads _titleText. Defaults are set
            // before Load, so any value Load assigns replaces the default "N" toggles.
            _repId = repId;
            _formatName = formatName;
            _titleText = titleText;
            initializeTopMenu();
            initializeCollections();
            initializeCommands();
            initializeDefaults();
            PageSetupValues.Load(this, _repId, _formatName);
        }

        /// <summary>
        /// Report id the parameterless constructor passes on.
        /// </summary>
        private const int PAGE_SETUP_REP_ID = Controller.Constants.RepIDs.PRID_SALE_INVOICE;
        /// <summary>
        /// Passed unchanged to PageSetupValues.Load and Save and to the printer settings view, so
        /// all of them address the same report.
        /// </summary>
        private readonly int _repId;
        /// <summary>
        /// May be null; it is passed along unchanged with _repId.
        /// </summary>
        private readonly string _formatName;
        private readonly string _titleText;

        #region Methods
        /// <summary>
        /// Icons load from fixed asset paths; BackCommand is wired here rather than in
        /// initializeCommands.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = _titleText,
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(backCommandExecute)
            };
        }

        /// <summary>
        /// RepeatAfterGroup1List and RepeatAfterGroup2List are separate instances with equal
        /// contents, so changing one does not change the other.
        /// </summary>
        private void initializeCollections()
        {
            ActionAfterGroupList = new ObservableCollection<string>
            {
                "None",
                "Skip Line",
                "New Page"
            };

            RepeatAfterGroup1List = new ObservableCollection<string>
            {
                "None",
                "Header",
                "Footer"
            };

            RepeatAfterGroup2List = new ObservableCollection<string>
            {
                "None",
                "Header",
                "Footer"
            };

            PrintSecondFormatList = new ObservableCollection<string>
            {
                "None",
                "Format 1",
                "Format 2",
                "Format 3"
            };

            NatureOfFormatList = new ObservableCollection<string>
            {
                "Standard",
                "Custom",
                "Template"
            };

            FileNameList = new ObservableCollection<string>
            {
                "Invoice No",
                "Party Name",
                "Date",
                "Custom"
            };

            PrintingStyleList = new ObservableCollection<string>
            {
                "Normal",
                "Compressed",
                "Expanded"
            };

            BasisForGroupingList = new ObservableCollection<string>
            {
                "None",
                "Item Group",
                "Category",
                "Brand"
            };

            SelectFormatNameList = new ObservableCollection<string>
            {
                "Default",
                "Format A",
                "Format B",
                "Format C"
            };
        }

        /// <summary>
        /// canSaveExecute always returns true, so Save stays enabled and validation runs only when
        /// Save executes.
        /// </summary>
        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(saveExecute, canSaveExecute);
            PrinterConfigCommand = new RelayCommand(printerConfigExecute);
            BrowseCommand = new RelayCommand(browseExecute);
        }

        /// <summary>
        /// Assigning through the setters raises change notifications. PasswordRequired = "N" turns
        /// off both password checks. Text and numeric fields stay null, which validation treats as
        /// blank and accepts.
        /// </summary>
        private void initializeDefaults()
        {
            // Non-Editable
            Invoice = "N";

            // Default values (N)
            EjectInvoice = "N";
            PrintPageNo = "N";
            PrintOuterBox = "N";
            SetPrinterConfig = "N";
            EnableItemGrouping = "N";
            PrintZeroAmountItems = "N";
            PrintNonImpactBillSundries = "N";
            PasswordRequired = "N";
            PackingList = "N";
            UseFullBodySpace = "N";
            EnableDoubleItemBody = "N";
            ResetItemSrNo = "N";
            ClubPackagingDetails = "N";
            PrintZeroAmountBillSundries = "N";
            PrintFooterOnLastPage = "N";
        }

        /// <summary>
        /// The command parameter must be a DependencyObject, normally the clicked element; any
        /// other value, including null, does nothing. The element's navigation service goes back
        /// when it has history; otherwise the hosting window is closed, if there is one.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            // Navigate back, or close the window
            if (obj is System.Windows.DependencyObject dependencyObject)
            {
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(dependencyObject);
                    window?.Close();
                }
            }
        }

        /// <summary>
        /// Keeps Save always enabled; the form is checked in saveExecute.
        /// </summary>
        private bool canSaveExecute(object obj) => true;

        /// <summary>
        /// Nothing is saved when any checked field fails. The success box appears only after
        /// PageSetupValues.Save returns normally; if it throws, no message is shown.
        /// </summary>
        private void saveExecute(object obj)
        {
            if (!validateForm())
                return;

            PageSetupValues.Save(this, _repId, _formatName);
            MessageBox.Show("Settings saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void printerConfigExecute(object obj)
        {
            // Passes the same report id and format name, so the printer settings apply to the
            // format being edited here; the move goes through the shared navigation service
            // instance.
            Presentation.Services.NavigationService.Instance.NavigateTo(new Presentation.Views.FrmPrinterSettings(_repId, _formatName));
        }

        /// <summary>
        /// Only an OK result (ShowDialog returning true) updates FilePath, with the full path of
        /// the chosen file; cancelling or closing the dialog leaves the current path unchanged.
        /// </summary>
        private void browseExecute(object obj)
        {
            // Open file browser dialog
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "All Files (*.*)|*.*"
            };

            if (openFileDialog.ShowDialog() == true)
            {
                FilePath = openFileDialog.FileName;
            }
        }
        #endregion
    }
}
