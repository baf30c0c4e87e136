/*
 * Backs a WPF form that edits one part of a voucher configuration DTO; which part is chosen at
 * construction by one of six CONFIG_* codes: invoice, accounting or inventory printing, SMS,
 * e-mail or notification. The constructor sets default values, then the labels and visibility
 * flags for that type. SetData then supplies the DTO and copies its values into string properties
 * holding "Y"/"N" flags and numeric text. For invoice, SMS, e-mail and notification, the DTO keeps
 * per-format arrays read at indices 1 to 4, and one set of form fields is swapped in and out of
 * them: the selected format's values are written back before NoOfFormats or SelectFormat moves
 * away, and the new format is then loaded. SaveCommand validates, writes into the same DTO in
 * place and raises OnSaveCompleted, and GetData returns that instance.
 */
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged so every setter refreshes its binding, and IDataErrorInfo
    /// so the view can show inline range messages for NoOfFormats and NoOfCopies. Setters raise
    /// PropertyChanged even when the new value equals the old one, and several also recompute other
    /// visibility flags, so assigning the same value again is not a no-op.
    /// </summary>
    public class FrmVoucherConfigPrintVchViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Config Types
        /// <summary>
        /// Type codes passed to the constructor; every configure, load, save and validation switch
        /// branches on them. Invoice, SMS, e-mail and notification are grouped as multi-format
        /// types wherever isMultiFormat is computed, while accounting and inventory keep one set of
        /// values with no per-format slots.
        /// </summary>
        public const int CONFIG_PRINT_INVOICE = 3;
        public const int CONFIG_PRINT_ACCOUNTING = 1;
        public const int CONFIG_PRINT_INVENTORY = 2;
        /// <summary>
        /// For SMS, e-mail and notification the form also shows the send-to rows and requires at
        /// least one receiver on save; the copy rows are hidden for these three.
        /// </summary>
        public const int CONFIG_SMS = 4;
        public const int CONFIG_EMAIL = 5;
        public const int CONFIG_NOTIFICATION = 6;
        #endregion

        #region Private Fields
        /// <summary>
        /// Set once in the constructor and read by nearly every member; nothing reassigns it, so an
        /// instance serves a single configuration type for its lifetime.
        /// </summary>
        private int _configType;
        /// <summary>
        /// Set by SetData and edited in place by the save paths. While it is null, executeSave,
        /// saveCurrentFormatData and the load*FormatData methods return without doing anything, so
        /// edits made before SetData stay only in the properties.
        /// </summary>
        private VchConfigDTO _vchConfigDTO;
        /// <summary>
        /// Used by updateFormatList, together with the accounting flag, to decide which server
        /// format names to fetch.
        /// </summary>
        private int _vchType;
        private long _code;
        /// <summary>
        /// Starts at 0, which makes the first NoOfFormats assignment in initializeDefaults skip
        /// saving. For multi-format types it is 1 once the constructor finishes, and afterwards it
        /// stays within 1..4 because every path that sets it clamps or fixes the value. Accounting
        /// and inventory leave it at 0, which turns saveCurrentFormatData into a no-op for them.
        /// </summary>
        private int _selectedFormatIndex; // Current format being edited (1-based)
        /// <summary>
        /// Created in the constructor and used only by updateFormatList to fetch custom format
        /// names.
        /// </summary>
        private readonly MasterService _masterService;

        // Visibility backing fields
        private bool _showNoOfFormats, _showSelectFormat, _showFormatName, _showPromptForPrinting,
            _showShowOptions, _showSendToParty, _showSendToSelf, _showSelfContact, _showSendToBroker,
            _showSpecifyDefaultCopies, _showNoOfCopies, _showCanChangeCopies, _showFreezeFormat;

        // Label backing fields
        private string _sectionTitle, _selectFormatLabel, _formatNameLabel, _promptForPrintingLabel,
            _showOptionsLabel, _sendToSelfLabel, _selfContactLabel, _selfContactHint,
            _sendToBrokerLabel, _freezeFormatLabel;

        // Value backing fields
        private string _noOfFormats, _selectFormat, _formatName, _promptForPrinting, _showOptions,
            _sendToParty, _sendToSelf, _selfContact, _sendToBroker, _specifyDefaultCopies,
            _noOfCopies, _canChangeCopies, _freezeFormat;
        #endregion

        #region Event Declarations
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised as the last step of executeSave, only after validation has passed and the
        /// type-specific save has written into the DTO. It is not raised when no DTO has been set
        /// or when validation fails.
        /// </summary>
        public event Action OnSaveCompleted;
        #endregion

        #region Visibility Properties

        /// <summary>
        /// Each Show* flag is first set by the configure method for the type. Some are recomputed
        /// later: ShowSelfContact by the SendToSelf setter, ShowNoOfCopies by SpecifyDefaultCopies,
        /// and ShowCanChangeCopies by both SpecifyDefaultCopies and ShowOptions. Their final state
        /// therefore depends on the loaded values as well as the type.
        /// </summary>
        public bool ShowNoOfFormats
        {
            get => _showNoOfFormats;
            set { _showNoOfFormats = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// True for every type except inventory. Its items come from SelectFormatItemsSource, which
        /// is FormatList for accounting and FormatSelectionList for the multi-format types.
        /// </summary>
        public bool ShowSelectFormat
        {
            get => _showSelectFormat;
            set { _showSelectFormat = value; OnPropertyChanged(); }
        }

        public bool ShowFormatName
        {
            get => _showFormatName;
            set { _showFormatName = value; OnPropertyChanged(); }
        }

        public bool ShowPromptForPrinting
        {
            get => _showPromptForPrinting;
            set { _showPromptForPrinting = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Set true by every configure method, so once the form is configured
        /// updateCanChangeCopiesVisibility always takes the ShowOptions value into account.
        /// </summary>
        public bool ShowShowOptions
        {
            get => _showShowOptions;
            set { _showShowOptions = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Besides hiding the row, a false value makes validateForSave treat SendToParty as off,
        /// whatever its text.
        /// </summary>
        public bool ShowSendToParty
        {
            get => _showSendToParty;
            set { _showSendToParty = value; OnPropertyChanged(); }
        }

        public bool ShowSendToSelf
        {
            get => _showSendToSelf;
            set { _showSendToSelf = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// After configuration this flag follows SendToSelf: the SendToSelf setter sets it to
        /// (value == "Y") whenever ShowSendToSelf is true. For the print types ShowSendToSelf is
        /// false, so it keeps the false set by configure.
        /// </summary>
        public bool ShowSelfContact
        {
            get => _showSelfContact;
            set { _showSelfContact = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Follows CompSettings.Brokers for SMS, e-mail and notification. When it is false,
        /// validateForSave ignores SendToBroker when it checks for at least one receiver.
        /// </summary>
        public bool ShowSendToBroker
        {
            get => _showSendToBroker;
            set { _showSendToBroker = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Gate for the copy rows: the SpecifyDefaultCopies setter and
        /// updateCanChangeCopiesVisibility change ShowNoOfCopies and ShowCanChangeCopies only while
        /// this is true. It is false for SMS, e-mail and notification, so their copy rows stay
        /// hidden whatever the Y/N values are.
        /// </summary>
        public bool ShowSpecifyDefaultCopies
        {
            get => _showSpecifyDefaultCopies;
            set { _showSpecifyDefaultCopies = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Also read by validateForSave: the copies count is checked only while this row is visible
        /// and SpecifyDefaultCopies is "Y".
        /// </summary>
        public bool ShowNoOfCopies
        {
            get => _showNoOfCopies;
            set { _showNoOfCopies = value; OnPropertyChanged(); }
        }

        public bool ShowCanChangeCopies
        {
            get => _showCanChangeCopies;
            set { _showCanChangeCopies = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// True only for the multi-format types; the accounting and inventory save methods do not
        /// read FreezeFormat.
        /// </summary>
        public bool ShowFreezeFormat
        {
            get => _showFreezeFormat;
            set { _showFreezeFormat = value; OnPropertyChanged(); }
        }

        #endregion

        #region Label Properties

        /// <summary>
        /// Label texts are plain strings assigned by the configure methods. A label the type does
        /// not use is never assigned and stays null, e.g. SendToSelfLabel for the print types.
        /// </summary>
        public string SectionTitle
        {
            get => _sectionTitle;
            set { _sectionTitle = value; OnPropertyChanged(); }
        }

        public string SelectFormatLabel
        {
            get => _selectFormatLabel;
            set { _selectFormatLabel = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts with format 1 in its text. onFormatSelectionChanged and the load*Config methods
        /// rewrite it so it names the selected format number.
        /// </summary>
        public string FormatNameLabel
        {
            get => _formatNameLabel;
            set { _formatNameLabel = value; OnPropertyChanged(); }
        }

        public string PromptForPrintingLabel
        {
            get => _promptForPrintingLabel;
            set { _promptForPrintingLabel = value; OnPropertyChanged(); }
        }

        public string ShowOptionsLabel
        {
            get => _showOptionsLabel;
            set { _showOptionsLabel = value; OnPropertyChanged(); }
        }

        public string SendToSelfLabel
        {
            get => _sendToSelfLabel;
            set { _sendToSelfLabel = value; OnPropertyChanged(); }
        }

        public string SelfContactLabel
        {
            get => _selfContactLabel;
            set { _selfContactLabel = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Assigned only by the SMS, e-mail and notification configure methods, worded for a mobile
        /// number or an e-mail ID.
        /// </summary>
        public string SelfContactHint
        {
            get => _selfContactHint;
            set { _selfContactHint = value; OnPropertyChanged(); }
        }

        public string SendToBrokerLabel
        {
            get => _sendToBrokerLabel;
            set { _sendToBrokerLabel = value; OnPropertyChanged(); }
        }

        public string FreezeFormatLabel
        {
            get => _freezeFormatLabel;
            set { _freezeFormatLabel = value; OnPropertyChanged(); }
        }

        #endregion

        #region Value Properties

        /// <summary>
        /// Stored as text with no checks; the IDataErrorInfo indexer and validateNoOfFormats judge
        /// it. For multi-format types the setter first saves the edited fields into the selected
        /// format's slot. It then rebuilds the selection list, which may switch to Format 1 and
        /// reload the fields from the DTO.
        /// </summary>
        public string NoOfFormats
        {
            get => _noOfFormats;
            set
            {
                // The same four-code test recurs in SelectFormat, validateNoOfFormats and
                // validateForSave. Accounting and inventory fail it, so for them this setter only
                // stores the text.
                bool isMultiFormat = (_configType == CONFIG_PRINT_INVOICE ||
                    _configType == CONFIG_SMS ||
                    _configType == CONFIG_EMAIL ||
                    _configType == CONFIG_NOTIFICATION);

                // Save current format data before updating count (applies to all multi-format types)
                if (isMultiFormat && _selectedFormatIndex > 0)
                {
                    // Must come before the count changes: if the selected format drops out of the
                    // new list, updateFormatSelectionList loads Format 1 into the fields, and
                    // unsaved edits to the old format would be overwritten. While
                    // _selectedFormatIndex is still 0, as during construction, nothing is saved.
                    saveCurrentFormatData();
                }

                _noOfFormats = value;
                OnPropertyChanged();

                // For multi-format types: update select format dropdown when count changes
                if (isMultiFormat)
                {
                    // Example: with "2" and Format 2 selected, typing "3" adds Format 3 and keeps
                    // Format 2 selected. Typing "1" drops Format 2, so the selection falls back to
                    // Format 1 and its stored values replace the fields. Text that is not a number
                    // builds a one-item list.
                    updateFormatSelectionList();
                }
            }
        }

        /// <summary>
        /// Holds a "Format N" entry for multi-format types, and a server format name for
        /// accounting, which saveAccountingConfig stores as FaVchFormatName. Only values beginning
        /// with "Format " on a multi-format type trigger the save-then-load swap; any other value
        /// is just stored.
        /// </summary>
        public string SelectFormat
        {
            get => _selectFormat;
            set
            {
                bool isMultiFormat = (_configType == CONFIG_PRINT_INVOICE ||
                    _configType == CONFIG_SMS ||
                    _configType == CONFIG_EMAIL ||
                    _configType == CONFIG_NOTIFICATION);
                // A null or empty value counts as no selection: it is stored, but the current
                // fields are neither saved nor replaced.
                bool isFormatSelection = !string.IsNullOrEmpty(value) && value.StartsWith("Format ");

                // Save current format data before switching (applies to all multi-format types)
                if (isMultiFormat && isFormatSelection && _selectedFormatIndex > 0)
                {
                    // Runs while _selectedFormatIndex still points at the old format, so the
                    // edited fields go to the old slot; onFormatSelectionChanged then moves the
                    // index to the new format.
                    saveCurrentFormatData();
                }

                _selectFormat = value;
                OnPropertyChanged();

                // For multi-format types: load format data when selection changes
                if (isMultiFormat && isFormatSelection)
                {
                    // Reparses the index from the new text, relabels the name field and loads that
                    // slot from the DTO. Picking the format that is already selected saves and
                    // then reloads the same slot, round-tripping the fields through it.
                    onFormatSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Dynamic format selection list for Invoice/SMS/Email/Notification.
        /// Populated based on NoOfFormats (1-4), e.g., "Format 1", "Format 2", etc.
        /// </summary>
        public ObservableCollection<string> FormatSelectionList { get; set; }

        /// <summary>
        /// Returns the correct collection for the Select Format ComboBox.
        /// Accounting/Inventory: uses server format list; Invoice/SMS/Email/Notification: uses dynamic format selection list.
        /// </summary>
        public ObservableCollection<string> SelectFormatItemsSource
        {
            // Chosen from _configType on each read. Since the type never changes, a binding always
            // gets the same collection instance, whose items are cleared and refilled in place.
            // Inventory also maps to FormatList, but its Select Format row is hidden.
            get
            {
                if (_configType == CONFIG_PRINT_ACCOUNTING || _configType == CONFIG_PRINT_INVENTORY)
                    return FormatList;
                return FormatSelectionList;
            }
        }

        /// <summary>
        /// For multi-format types this is the name of the selected format. It is copied into that
        /// type's name array at _selectedFormatIndex, with null stored as an empty string, and
        /// validateForSave rejects a blank name in any slot from 1 to NoOfFormats.
        /// </summary>
        public string FormatName
        {
            get => _formatName;
            set { _formatName = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Like the other Y/N properties, this is compared with "Y" when saved, so "N", null or any
        /// other text is stored as false.
        /// </summary>
        public string PromptForPrinting
        {
            get => _promptForPrinting;
            set { _promptForPrinting = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The setter also recomputes ShowCanChangeCopies, because the Can Change row is shown only
        /// while ShowOptions is "Y" (when its row is visible).
        /// </summary>
        public string ShowOptions
        {
            get => _showOptions;
            set
            {
                _showOptions = value;
                OnPropertyChanged();
                // Update Can Change N° of Copies visibility when ShowOptions changes
                updateCanChangeCopiesVisibility();
            }
        }

        /// <summary>
        /// Read by the save methods and, through ShowSendToParty, by the at-least-one-receiver
        /// check.
        /// </summary>
        public string SendToParty
        {
            get => _sendToParty;
            set { _sendToParty = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The setter ties ShowSelfContact to this value, but only while ShowSendToSelf is true.
        /// initializeDefaults sets SendToSelf before configureForType runs, while ShowSendToSelf is
        /// still false, so the ShowSelfContact value set by configure stands until a later
        /// assignment, such as the one made when SetData loads a send type.
        /// </summary>
        public string SendToSelf
        {
            get => _sendToSelf;
            set
            {
                _sendToSelf = value;
                OnPropertyChanged();

                // Show/hide Self Contact field based on Send To Self selection
                if (_showSendToSelf)
                {
                    // Example: loading "N" for SMS hides the mobile number box; SelfContact keeps
                    // its text and is still written to the DTO on save.
                    ShowSelfContact = (value == "Y");
                }
            }
        }

        /// <summary>
        /// Shared by the three send types: a mobile number for SMS and notification, an e-mail ID
        /// for e-mail. It is stored per format in SelfSmsNo, SelfEmailId or SelfNotificationNo.
        /// </summary>
        public string SelfContact
        {
            get => _selfContact;
            set { _selfContact = value; OnPropertyChanged(); }
        }

        public string SendToBroker
        {
            get => _sendToBroker;
            set { _sendToBroker = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Drives two visibility flags: ShowNoOfCopies directly, and ShowCanChangeCopies through
        /// updateCanChangeCopiesVisibility. Both change only while the copy rows apply to the type.
        /// </summary>
        public string SpecifyDefaultCopies
        {
            get => _specifyDefaultCopies;
            set
            {
                _specifyDefaultCopies = value;
                OnPropertyChanged();

                // Show/hide No of Copies field based on Specify Default Copies for all types
                if (_showSpecifyDefaultCopies)
                {
                    // Example: for accounting, loading "N" hides the No. of Copies box, which also
                    // switches off the copies check in validateForSave. NoOfCopies keeps its text
                    // and is still saved if it parses.
                    ShowNoOfCopies = (value == "Y");
                }

                // Also update Can Change N° of Copies visibility
                updateCanChangeCopiesVisibility();
            }
        }

        /// <summary>
        /// Updates the Can Change N° of Copies visibility based on:
        /// - ShowSpecifyDefaultCopies must be true (field should be visible for this config type)
        /// - Specify Default Copies must be 'Y'
        /// - Show Options must be 'Y' (if the Show Options field is visible)
        /// </summary>
        private void updateCanChangeCopiesVisibility()
        {
            // Only visibility changes here; CanChangeCopies keeps its value and is still saved.
            // With ShowSpecifyDefaultCopies true: Specify "Y" with ShowOptions "Y" shows the row,
            // Specify "Y" with ShowOptions "N" hides it, and Specify "N" hides it whatever
            // ShowOptions holds. With ShowSpecifyDefaultCopies false nothing is touched.
            if (_showSpecifyDefaultCopies)
            {
                // If ShowOptions is visible, it must be 'Y'. If not visible, ignore it.
                bool showOptionsIsYes = !_showShowOptions || (_showOptions == "Y");
                ShowCanChangeCopies = (_specifyDefaultCopies == "Y") && showOptionsIsYes;
            }
        }

        /// <summary>
        /// Saves store this value only when int.TryParse succeeds, so non-numeric text leaves the
        /// DTO's previous count. validateForSave requires a number of at least 1 only while the row
        /// is visible and SpecifyDefaultCopies is "Y"; the indexer also reports values above 999.
        /// </summary>
        public string NoOfCopies
        {
            get => _noOfCopies;
            set { _noOfCopies = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Saved per format for invoice and as a single flag for accounting and inventory; the SMS,
        /// e-mail and notification saves do not read it.
        /// </summary>
        public string CanChangeCopies
        {
            get => _canChangeCopies;
            set { _canChangeCopies = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// One value per type rather than per format: the save methods write it to a single Freeze*
        /// flag, and format switches neither save nor reload it.
        /// </summary>
        public string FreezeFormat
        {
            get => _freezeFormat;
            set { _freezeFormat = value; OnPropertyChanged(); }
        }

        #endregion

        #region Collections and Commands

        /// <summary>
        /// Starts as just "STANDARD" and is rebuilt by updateFormatList when SetData runs; it is
        /// the Select Format source for accounting and inventory.
        /// </summary>
        public ObservableCollection<string> FormatList { get; set; }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Runs executeSave; the command parameter is ignored.
        /// </summary>
        public ICommand SaveCommand { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor - configures for CONFIG_PRINT_INVOICE
        /// </summary>
        public FrmVoucherConfigPrintVchViewModel() : this(CONFIG_PRINT_INVOICE)
        {
        }

        /// <summary>
        /// Constructor with config type parameter
        /// </summary>
        /// <param name="configType">One of the CONFIG_* constants</param>
        public FrmVoucherConfigPrintVchViewModel(int configType)
        {
            // Must be assigned before initializeDefaults, because the NoOfFormats setter reads
            // _configType to decide whether to rebuild the format selection list.
            _configType = configType;
            _masterService = new MasterService();
            SaveCommand = new RelayCommand(_ => executeSave(), null);

            // Initialize collections
            FormatList = new ObservableCollection<string> { "STANDARD" };
            // Both collections must exist before initializeDefaults runs. For multi-format types,
            // setting NoOfFormats rebuilds FormatSelectionList and auto-selects Format 1, so
            // _selectedFormatIndex is already 1 when SetData is called.
            FormatSelectionList = new ObservableCollection<string> { "Format 1" };

            // Set default values
            initializeDefaults();

            // Configure UI based on type
            configureForType(configType);
        }

        /// <summary>
        /// Runs before configureForType, while every Show* flag is still false, so the SendToSelf,
        /// SpecifyDefaultCopies and ShowOptions setters do not change the dependent visibility
        /// flags here; the configure methods set those directly. These values remain until SetData
        /// loads the DTO.
        /// </summary>
        private void initializeDefaults()
        {
            // For multi-format types this goes through the full setter. Nothing is saved because
            // the index is 0; a one-item list is built and Format 1 is selected, and the load that
            // follows does nothing because no DTO exists yet.
            NoOfFormats = "1";
            NoOfCopies = "1";
            PromptForPrinting = "Y";
            ShowOptions = "Y";
            SendToParty = "Y";
            SendToSelf = "Y";
            SendToBroker = "Y";
            SpecifyDefaultCopies = "Y";
            CanChangeCopies = "Y";
            FreezeFormat = "Y";
        }

        /// <summary>
        /// An unrecognised code gets the invoice labels and visibility.
        /// </summary>
        private void configureForType(int configType)
        {
            switch (configType)
            {
                case CONFIG_PRINT_INVOICE:
                    configurePrintInvoice();
                    break;
                case CONFIG_PRINT_ACCOUNTING:
                    configurePrintAccounting();
                    break;
                case CONFIG_PRINT_INVENTORY:
                    configurePrintInventory();
                    break;
                case CONFIG_SMS:
                    configureSMS();
                    break;
                case CONFIG_EMAIL:
                    configureEmail();
                    break;
                case CONFIG_NOTIFICATION:
                    configureNotification();
                    break;
                default:
                    configurePrintInvoice();
                    break;
            }
        }

        #endregion

        #region Configure UI for Each Type

        /// <summary>
        /// Invoice shows the format count, selection and name rows and the copy rows, and hides all
        /// send-to rows; the labels for those hidden rows are not assigned.
        /// </summary>
        private void configurePrintInvoice()
        {
            // Section Title
            SectionTitle = "Printing Details (Invoice)";

            // Labels
            SelectFormatLabel = "Select Format";
            // Replaced with the actual format number by onFormatSelectionChanged and
            // loadInvoiceConfig.
            FormatNameLabel = "Printing Invoice Format 1";
            PromptForPrintingLabel = "Prompt for Printing After Saving";
            ShowOptionsLabel = "Show Print Options";
            FreezeFormatLabel = "Freeze Invoice Format";

            // Visibility - Show all fields for Invoice
            ShowNoOfFormats = true;
            // Lists the FormatSelectionList entries, "Format 1" up to at most "Format 4", rather
            // than server format names.
            ShowSelectFormat = true;
            ShowFormatName = true;
            ShowPromptForPrinting = true;
            ShowShowOptions = true;
            ShowSendToParty = false;  // Not applicable for Invoice
            ShowSendToSelf = false;   // Not applicable for Invoice
            ShowSelfContact = false;
            ShowSendToBroker = false; // Not applicable for Invoice
            ShowSpecifyDefaultCopies = true;
            ShowNoOfCopies = true;
            ShowCanChangeCopies = true;
            ShowFreezeFormat = true;
        }

        /// <summary>
        /// Accounting uses Select Format to pick one server format name, labelled "Default Format
        /// Name", and has no per-format slots; the count, name and freeze rows are hidden.
        /// </summary>
        private void configurePrintAccounting()
        {
            // Section Title
            SectionTitle = "Printing Details (Accounting Voucher)";

            // Labels
            SelectFormatLabel = "Default Format Name";
            PromptForPrintingLabel = "Prompt for Printing After Saving";
            ShowOptionsLabel = "Show Print Options";

            // Visibility - Hide Invoice-specific fields
            ShowNoOfFormats = false;
            // Its ComboBox is filled from FormatList, which holds the server names only after
            // SetData has called updateFormatList.
            ShowSelectFormat = true;
            ShowFormatName = false;
            ShowPromptForPrinting = true;
            ShowShowOptions = true;
            ShowSendToParty = false;  // Not applicable for Accounting
            ShowSendToSelf = false;   // Not applicable for Accounting
            ShowSelfContact = false;
            ShowSendToBroker = false; // Not applicable for Accounting
            ShowSpecifyDefaultCopies = true;
            ShowNoOfCopies = true;
            ShowCanChangeCopies = true;
            ShowFreezeFormat = false;
        }

        /// <summary>
        /// Inventory keeps only the prompt, options and copy rows; no format is chosen, so neither
        /// format label is assigned.
        /// </summary>
        private void configurePrintInventory()
        {
            // Section Title
            SectionTitle = "Printing Details (Inventory Voucher)";

            // Labels
            PromptForPrintingLabel = "Prompt for Printing After Saving";
            ShowOptionsLabel = "Show Print Options";

            // Visibility - Hide Select Format and Format Name
            ShowNoOfFormats = false;
            ShowSelectFormat = false;
            ShowFormatName = false;
            ShowPromptForPrinting = true;
            ShowShowOptions = true;
            ShowSendToParty = false;  // Not applicable for Inventory
            ShowSendToSelf = false;   // Not applicable for Inventory
            ShowSelfContact = false;
            ShowSendToBroker = false; // Not applicable for Inventory
            ShowSpecifyDefaultCopies = true;
            ShowNoOfCopies = true;
            ShowCanChangeCopies = true;
            ShowFreezeFormat = false;
        }

        /// <summary>
        /// SMS, e-mail and notification share one layout: format count, selection and name, the
        /// three send-to rows and freeze, with the copy rows hidden. Only the label wording differs
        /// between them.
        /// </summary>
        private void configureSMS()
        {
            // Section Title
            SectionTitle = "SMS Details";

            // Labels
            SelectFormatLabel = "Select Format";
            FormatNameLabel = "PDF Attachment Format 1";
            PromptForPrintingLabel = "Prompt for Sending SMS";
            ShowOptionsLabel = "Show SMS Options";
            SendToSelfLabel = "Send to Self";
            SelfContactLabel = "Self Mobile No.";
            SelfContactHint = "Enter Mob. No.";
            SendToBrokerLabel = "Send to Broker";
            FreezeFormatLabel = "Freeze SMS Format";

            // Visibility - Show all fields for SMS
            ShowNoOfFormats = true;
            ShowSelectFormat = true;
            ShowFormatName = true;
            ShowPromptForPrinting = true;
            ShowShowOptions = true;
            ShowSendToParty = true;
            ShowSendToSelf = true;
            ShowSelfContact = true;
            // Depends on the CompSettings.Brokers flag. When it is off the row is hidden and
            // validateForSave ignores the broker option, so party or self must be "Y" for a save
            // to pass.
            ShowSendToBroker = CompSettings.Brokers;
            // If brokers feature is not enabled, ensure SendToBroker is set to 'N'
            if (!CompSettings.Brokers) SendToBroker = "N";
            // With this false, later SpecifyDefaultCopies and ShowOptions changes leave
            // ShowNoOfCopies and ShowCanChangeCopies alone, so the copy rows stay hidden and
            // validateForSave skips the copies check.
            ShowSpecifyDefaultCopies = false; // Not applicable for SMS
            ShowNoOfCopies = false;           // Not applicable for SMS
            ShowCanChangeCopies = false;      // Not applicable for SMS
            ShowFreezeFormat = true;
        }

        /// <summary>
        /// Same layout as SMS. The self and broker rows are worded as BCC and CC, and the self
        /// contact is an e-mail ID.
        /// </summary>
        private void configureEmail()
        {
            // Section Title
            SectionTitle = "E-Mail Details";

            // Labels
            SelectFormatLabel = "Select Format";
            FormatNameLabel = "E-Mail Format 1";
            PromptForPrintingLabel = "Prompt for Sending E-Mail";
            ShowOptionsLabel = "Show E-Mail Options";
            // Saved into SendEmailToSelf; only the label wording marks it as BCC.
            SendToSelfLabel = "BCC to Self";
            SelfContactLabel = "Self E-Mail ID";
            SelfContactHint = "Enter E-Mail ID";
            SendToBrokerLabel = "CC to Broker";
            FreezeFormatLabel = "Freeze E-Mail Format";

            // Visibility - Show all fields for Email
            ShowNoOfFormats = true;
            ShowSelectFormat = true;
            ShowFormatName = true;
            ShowPromptForPrinting = true;
            ShowShowOptions = true;
            ShowSendToParty = true;
            ShowSendToSelf = true;
            ShowSelfContact = true;
            ShowSendToBroker = CompSettings.Brokers;
            // If brokers feature is not enabled, ensure SendToBroker is set to 'N'
            if (!CompSettings.Brokers) SendToBroker = "N";
            ShowSpecifyDefaultCopies = false; // Not applicable for Email
            ShowNoOfCopies = false;           // Not applicable for Email
            ShowCanChangeCopies = false;      // Not applicable for Email
            ShowFreezeFormat = true;
        }

        /// <summary>
        /// Same layout as SMS, with notification wording.
        /// </summary>
        private void configureNotification()
        {
            // Section Title
            SectionTitle = "Notification Details";

            // Labels
            SelectFormatLabel = "Select Format";
            // This text shows until a format is selected or SetData loads the DTO; after that it
            // reads "Notification Format N".
            FormatNameLabel = "Select Format";
            PromptForPrintingLabel = "Prompt for Sending Notification";
            ShowOptionsLabel = "Show Notification Options";
            SendToSelfLabel = "Send to Self";
            SelfContactLabel = "Self Mobile No.";
            SelfContactHint = "Enter Mob. No.";
            SendToBrokerLabel = "Send to Broker";
            FreezeFormatLabel = "Freeze Format";

            // Visibility - Show all fields for Notification
            ShowNoOfFormats = true;
            ShowSelectFormat = true;
            ShowFormatName = true;
            ShowPromptForPrinting = true;
            ShowShowOptions = true;
            ShowSendToParty = true;
            ShowSendToSelf = true;
            ShowSelfContact = true;
            ShowSendToBroker = CompSettings.Brokers;
            // If brokers feature is not enabled, ensure SendToBroker is set to 'N'
            if (!CompSettings.Brokers) SendToBroker = "N";
            ShowSpecifyDefaultCopies = false; // Not applicable for Notification
            ShowNoOfCopies = false;           // Not applicable for Notification
            ShowCanChangeCopies = false;      // Not applicable for Notification
            ShowFreezeFormat = true;
        }

        #endregion

        #region Save Command

        /// <summary>
        /// Order matters. The selected format's fields are first written into its DTO slot so the
        /// blank-name check sees them. Everything is then validated, and only then does the
        /// type-specific save write the count, the freeze flag and the single-value settings. On a
        /// validation failure that first write has already happened, but the count is not stored
        /// and OnSaveCompleted is not raised.
        /// </summary>
        private void executeSave()
        {
            // Before SetData there is nothing to write into, so the command does nothing and shows
            // no message.
            if (_vchConfigDTO == null) return;

            // Save current format data before final save
            saveCurrentFormatData();

            // Reset the NoOfFormats error flag before new validation
            bool wasNoOfFormatsErrorShown = NoOfFormatsErrorJustShown;
            // Cleared on every attempt that gets past the DTO check, so one setting of the flag
            // suppresses at most one popup.
            NoOfFormatsErrorJustShown = false;

            // For multi-format types, validate with a popup instead of inline ErrorMessage
            if (!validateForSave(out string errorMessage, out bool errorIsNoOfFormats))
            {
                // If the NoOfFormats inline error just displayed and we're now showing
                // a popup too, skip the popup — the user's attention is already on the error.
                if (!(errorIsNoOfFormats && wasNoOfFormatsErrorShown))
                {
                    // Example: with NoOfFormatsErrorJustShown true and "7" in the box,
                    // validateNoOfFormats fails and no popup appears. A blank format name or a bad
                    // copies count still shows one, because errorIsNoOfFormats is false for those.
                    PopupService.Instance.FieldInvalidMsg(errorMessage, "Validation");
                }
                return;
            }

            // Each save method only copies values into the DTO held by this instance; GetData
            // hands that same object to the caller.
            switch (_configType)
            {
                case CONFIG_PRINT_INVOICE:
                    saveInvoiceConfig();
                    break;
                case CONFIG_PRINT_ACCOUNTING:
                    saveAccountingConfig();
                    break;
                case CONFIG_PRINT_INVENTORY:
                    saveInventoryConfig();
                    break;
                case CONFIG_SMS:
                    saveSMSConfig();
                    break;
                case CONFIG_EMAIL:
                    saveEmailConfig();
                    break;
                case CONFIG_NOTIFICATION:
                    saveNotificationConfig();
                    break;
            }

            OnSaveCompleted?.Invoke();
        }

        /// <summary>
        /// Set when the No. of Formats error has just been shown, so the save popup can be skipped.
        /// </summary>
        public bool NoOfFormatsErrorJustShown { get; set; } = false;

        /// <summary>
        /// Validates No. of Formats field. Returns true if valid, false otherwise.
        /// Error message is returned in the errorMessage parameter.
        /// </summary>
        public bool validateNoOfFormats(out string errorMessage)
        {
            // Accounting and inventory pass at once. For the other types the text must parse and
            // lie in 1..4: "", "abc", "0" and "-2" all give the less-than-1 message, and "5" gives
            // the more-than-4 one.
            errorMessage = "";
            bool isMultiFormat = (_configType == CONFIG_PRINT_INVOICE ||
                _configType == CONFIG_SMS ||
                _configType == CONFIG_EMAIL ||
                _configType == CONFIG_NOTIFICATION);
            if (!isMultiFormat) return true;

            if (!int.TryParse(NoOfFormats, out int noOfFormatsVal) || noOfFormatsVal < 1)
            {
                errorMessage = "No. of Formats cannot be less than 1.";
                return false;
            }

            if (noOfFormatsVal > 4)
            {
                errorMessage = "No. of Formats cannot be more than 4.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Single validation for save.
        /// Validates No. of Formats, format names, copies, and send-to-atleast-one rules.
        /// </summary>
        private bool validateForSave(out string errorMessage, out bool errorIsNoOfFormats)
        {
            // Checks run in a fixed order and stop at the first failure: format count, blank
            // format names, copies count, then at least one receiver. errorIsNoOfFormats is set
            // only by the first, so executeSave can tell a count error from the others.
            errorMessage = "";
            errorIsNoOfFormats = false;
            bool isMultiFormat = (_configType == CONFIG_PRINT_INVOICE ||
                _configType == CONFIG_SMS ||
                _configType == CONFIG_EMAIL ||
                _configType == CONFIG_NOTIFICATION);

            // Stays 1 for accounting and inventory, where it goes unused because the name check
            // below is skipped.
            int noOfFormats = 1;
            // --- No. of Formats Validation ---
            if (isMultiFormat)
            {
                if (!validateNoOfFormats(out errorMessage))
                {
                    errorIsNoOfFormats = true;
                    return false;
                }
                // The count has just been validated, so this parse succeeds and noOfFormats is
                // 1..4.
                int.TryParse(NoOfFormats, out noOfFormats);
            }

            // --- Format Name Validation ---
            if (isMultiFormat && _vchConfigDTO != null)
            {
                // Chooses the type's name array. executeSave has already copied the selected
                // format's FormatName into it, so the check covers the name on screen as well as
                // the stored names of the other formats.
                string[] formatNames = _configType == CONFIG_PRINT_INVOICE ? _vchConfigDTO.DocFormatNames
                                       : _configType == CONFIG_SMS ? _vchConfigDTO.SmsFormatName
                                       : _configType == CONFIG_EMAIL ? _vchConfigDTO.EmailFormatName
                                       : _vchConfigDTO.NotificationFormatName;

                if (formatNames != null)
                {
                    // Checks slots 1 to noOfFormats; slot 0 is never written by this class. The
                    // Length bound stops at the end of the array: a 5-slot array with 3 formats
                    // checks slots 1, 2 and 3, while a 2-slot array checks only slot 1.
                    for (int i = 1; i <= noOfFormats && i < formatNames.Length; i++)
                    {
                        if (string.IsNullOrWhiteSpace(formatNames[i]))
                        {
                            errorMessage = $"Format {i} Name cannot be Blank.";
                            // Assigning SelectFormat moves the form to the blank format. The
                            // setter saves the current fields again, into their own slot, and then
                            // loads slot i, so the user sees the empty name box along with the
                            // popup.
                            SelectFormat = $"Format {i}";
                            return false;
                        }
                    }
                }
            }

            // --- Copies Validation ---
            if (ShowNoOfCopies && SpecifyDefaultCopies == "Y")
            {
                // Applies only to types with a visible copies row, which excludes SMS, e-mail and
                // notification. Only the lower bound is checked here.
                if (!int.TryParse(NoOfCopies, out int copies) || copies < 1)
                {
                    errorMessage = "No. of Copies must be a valid number greater than zero.";
                    return false;
                }
            }

            // --- Atleast One Send Option Validation (SMS, Email, Notification) ---
            if (_configType == CONFIG_SMS || _configType == CONFIG_EMAIL || _configType == CONFIG_NOTIFICATION)
            {
                // Hidden options count as off. Example: with brokers disabled and SendToParty and
                // SendToSelf both "N", the save fails whatever text SendToBroker holds.
                bool sendToParty = ShowSendToParty && SendToParty == "Y";
                bool sendToSelf = ShowSendToSelf && SendToSelf == "Y";
                bool sendToBroker = ShowSendToBroker && SendToBroker == "Y";

                if (!sendToParty && !sendToSelf && !sendToBroker)
                {
                    // Picks the channel word for the message from the same three types that reach
                    // this branch.
                    string msgType = _configType == CONFIG_SMS ? "SMS"
                        : _configType == CONFIG_EMAIL ? "Email"
                        : "Notification";
                    errorMessage = $"Please select any one receiver's option to send {msgType}.";
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Updates the FormatSelectionList based on NoOfFormats value.
        /// Creates "Format 1", "Format 2", etc. based on the count.
        /// </summary>
        private void updateFormatSelectionList()
        {
            // Guards against a null collection, since FormatSelectionList has a public setter.
            if (FormatSelectionList == null) return;

            // Parse NoOfFormats to get the count
            if (!int.TryParse(_noOfFormats, out int count))
            {
                // Unparseable text such as "" or "x" counts as one format, and the clamp below
                // maps "0" to 1 and "9" to 4. The list therefore always holds one to four entries,
                // even while the box shows a value the indexer rejects.
                count = 1;
            }

            // Ensure count is within valid range (1-4)
            if (count < 1) count = 1;
            if (count > 4) count = 4;

            // Clear and rebuild the format selection list
            FormatSelectionList.Clear();
            // The list is cleared and refilled in place rather than replaced, so bindings to
            // FormatSelectionList keep the same instance.
            for (int i = 1; i <= count; i++)
            {
                FormatSelectionList.Add($"Format {i}");
            }

            // If current selection is empty or beyond available count, select Format 1
            if (string.IsNullOrEmpty(_selectFormat) || !FormatSelectionList.Contains(_selectFormat))
            {
                // Sets the backing field, not SelectFormat, so the setter's save step is skipped;
                // the NoOfFormats setter has already saved the fields into the old slot before
                // calling here.
                _selectFormat = "Format 1";
                // onFormatSelectionChanged derives the same value from "Format 1"; setting it here
                // keeps the index consistent with _selectFormat in the meantime.
                _selectedFormatIndex = 1;
                OnPropertyChanged(nameof(SelectFormat));
                // Loads slot 1 into the fields and relabels the name field; with no DTO yet, as
                // during construction, only the label changes.
                onFormatSelectionChanged();
            }
        }

        /// <summary>
        /// Saves current form field values to the DTO array at the currently selected format index.
        /// </summary>
        private void saveCurrentFormatData()
        {
            // There is nothing to save into before SetData. Accounting and inventory also stop
            // here because their index stays 0; their settings are written only by executeSave's
            // type-specific methods.
            if (_vchConfigDTO == null || _selectedFormatIndex < 1) return;

            switch (_configType)
            {
                case CONFIG_PRINT_INVOICE:
                    saveCurrentInvoiceFormatData();
                    break;
                case CONFIG_SMS:
                    saveCurrentSmsFormatData();
                    break;
                case CONFIG_EMAIL:
                    saveCurrentEmailFormatData();
                    break;
                case CONFIG_NOTIFICATION:
                    saveCurrentNotificationFormatData();
                    break;
            }
        }

        /// <summary>
        /// Saves Invoice format data from current fields to DTO at current index.
        /// </summary>
        private void saveCurrentInvoiceFormatData()
        {
            // Resize if needed
            if (_vchConfigDTO.DocFormatNames == null || _vchConfigDTO.DocFormatNames.Length < 5)
                _vchConfigDTO.DocFormatNames = new string[5];
            // Each array that is null or shorter than 5 is replaced by a new 5-slot array rather
            // than grown, so entries it held are not carried over. Five slots hold indices 1 to 4,
            // with slot 0 left unused.
            if (_vchConfigDTO.PromptToPrintDoc == null || _vchConfigDTO.PromptToPrintDoc.Length < 5)
                _vchConfigDTO.PromptToPrintDoc = new bool[5];
            if (_vchConfigDTO.ShowPrintOptionsForDoc == null || _vchConfigDTO.ShowPrintOptionsForDoc.Length < 5)
                _vchConfigDTO.ShowPrintOptionsForDoc = new bool[5];
            if (_vchConfigDTO.NoOfCopyDoc == null || _vchConfigDTO.NoOfCopyDoc.Length < 5)
                _vchConfigDTO.NoOfCopyDoc = new int[5];
            if (_vchConfigDTO.SpecifyNoOfCopyDoc == null || _vchConfigDTO.SpecifyNoOfCopyDoc.Length < 5)
                _vchConfigDTO.SpecifyNoOfCopyDoc = new bool[5];
            if (_vchConfigDTO.CanChangeNoOfCopyDoc == null || _vchConfigDTO.CanChangeNoOfCopyDoc.Length < 5)
                _vchConfigDTO.CanChangeNoOfCopyDoc = new bool[5];

            // _selectedFormatIndex is 1..4 whenever this runs, so every write lands inside the
            // 5-slot arrays. A null FormatName is stored as an empty string, which validateForSave
            // then reports as blank.
            _vchConfigDTO.DocFormatNames[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToPrintDoc[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForDoc[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SpecifyNoOfCopyDoc[_selectedFormatIndex] = SpecifyDefaultCopies == "Y";

            // Non-numeric copies text leaves this slot's previous count in place.
            if (int.TryParse(NoOfCopies, out int copies))
            {
                _vchConfigDTO.NoOfCopyDoc[_selectedFormatIndex] = copies;
            }
            _vchConfigDTO.CanChangeNoOfCopyDoc[_selectedFormatIndex] = CanChangeCopies == "Y";
        }

        /// <summary>
        /// Saves SMS format data from current fields to DTO at current index.
        /// </summary>
        private void saveCurrentSmsFormatData()
        {
            // Resize if needed
            if (_vchConfigDTO.SmsFormatName == null || _vchConfigDTO.SmsFormatName.Length < 5)
                _vchConfigDTO.SmsFormatName = new string[5];
            // Same resizing rule as the invoice arrays: a missing or short array becomes a fresh
            // 5-slot array.
            if (_vchConfigDTO.PromptToPrintSms == null || _vchConfigDTO.PromptToPrintSms.Length < 5)
                _vchConfigDTO.PromptToPrintSms = new bool[5];
            if (_vchConfigDTO.ShowPrintOptionsForSms == null || _vchConfigDTO.ShowPrintOptionsForSms.Length < 5)
                _vchConfigDTO.ShowPrintOptionsForSms = new bool[5];
            if (_vchConfigDTO.SendSmsToParty == null || _vchConfigDTO.SendSmsToParty.Length < 5)
                _vchConfigDTO.SendSmsToParty = new bool[5];
            if (_vchConfigDTO.SendSmsToSelf == null || _vchConfigDTO.SendSmsToSelf.Length < 5)
                _vchConfigDTO.SendSmsToSelf = new bool[5];
            if (_vchConfigDTO.SendSmsToBroker == null || _vchConfigDTO.SendSmsToBroker.Length < 5)
                _vchConfigDTO.SendSmsToBroker = new bool[5];
            if (_vchConfigDTO.SelfSmsNo == null || _vchConfigDTO.SelfSmsNo.Length < 5)
                _vchConfigDTO.SelfSmsNo = new string[5];

            // The send flags are stored even when their rows are hidden, e.g. SendToBroker with
            // brokers disabled, and a null SelfContact is stored as an empty string.
            _vchConfigDTO.SmsFormatName[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToPrintSms[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForSms[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SendSmsToParty[_selectedFormatIndex] = SendToParty == "Y";
            _vchConfigDTO.SendSmsToSelf[_selectedFormatIndex] = SendToSelf == "Y";
            _vchConfigDTO.SendSmsToBroker[_selectedFormatIndex] = SendToBroker == "Y";
            _vchConfigDTO.SelfSmsNo[_selectedFormatIndex] = SelfContact ?? "";
        }

        /// <summary>
        /// Saves Email format data from current fields to DTO at current index.
        /// </summary>
        private void saveCurrentEmailFormatData()
        {
            // Resize if needed
            if (_vchConfigDTO.EmailFormatName == null || _vchConfigDTO.EmailFormatName.Length < 5)
                _vchConfigDTO.EmailFormatName = new string[5];
            // Same resizing rule. SendMailToParty is the party flag for e-mail, alongside the
            // SendEmailTo* arrays.
            if (_vchConfigDTO.PromptToPrintEmail == null || _vchConfigDTO.PromptToPrintEmail.Length < 5)
                _vchConfigDTO.PromptToPrintEmail = new bool[5];
            if (_vchConfigDTO.ShowPrintOptionsForEmail == null || _vchConfigDTO.ShowPrintOptionsForEmail.Length < 5)
                _vchConfigDTO.ShowPrintOptionsForEmail = new bool[5];
            if (_vchConfigDTO.SendMailToParty == null || _vchConfigDTO.SendMailToParty.Length < 5)
                _vchConfigDTO.SendMailToParty = new bool[5];
            if (_vchConfigDTO.SendEmailToSelf == null || _vchConfigDTO.SendEmailToSelf.Length < 5)
                _vchConfigDTO.SendEmailToSelf = new bool[5];
            if (_vchConfigDTO.SendEmailToBroker == null || _vchConfigDTO.SendEmailToBroker.Length < 5)
                _vchConfigDTO.SendEmailToBroker = new bool[5];
            if (_vchConfigDTO.SelfEmailId == null || _vchConfigDTO.SelfEmailId.Length < 5)
                _vchConfigDTO.SelfEmailId = new string[5];

            // Same slot layout as SMS; the self contact goes to SelfEmailId.
            _vchConfigDTO.EmailFormatName[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToPrintEmail[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForEmail[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SendMailToParty[_selectedFormatIndex] = SendToParty == "Y";
            _vchConfigDTO.SendEmailToSelf[_selectedFormatIndex] = SendToSelf == "Y";
            _vchConfigDTO.SendEmailToBroker[_selectedFormatIndex] = SendToBroker == "Y";
            _vchConfigDTO.SelfEmailId[_selectedFormatIndex] = SelfContact ?? "";
        }

        /// <summary>
        /// Saves Notification format data from current fields to DTO at current index.
        /// </summary>
        private void saveCurrentNotificationFormatData()
        {
            // Resize if needed
            if (_vchConfigDTO.NotificationFormatName == null || _vchConfigDTO.NotificationFormatName.Length < 5)
                _vchConfigDTO.NotificationFormatName = new string[5];
            // Same resizing rule, applied to the notification arrays.
            if (_vchConfigDTO.PromptToSendNotification == null || _vchConfigDTO.PromptToSendNotification.Length < 5)
                _vchConfigDTO.PromptToSendNotification = new bool[5];
            if (_vchConfigDTO.ShowOptionToSendNotification == null || _vchConfigDTO.ShowOptionToSendNotification.Length < 5)
                _vchConfigDTO.ShowOptionToSendNotification = new bool[5];
            if (_vchConfigDTO.SendNotificationToParty == null || _vchConfigDTO.SendNotificationToParty.Length < 5)
                _vchConfigDTO.SendNotificationToParty = new bool[5];
            if (_vchConfigDTO.SendNotificationToSelf == null || _vchConfigDTO.SendNotificationToSelf.Length < 5)
                _vchConfigDTO.SendNotificationToSelf = new bool[5];
            if (_vchConfigDTO.SendNotificationToBroker == null || _vchConfigDTO.SendNotificationToBroker.Length < 5)
                _vchConfigDTO.SendNotificationToBroker = new bool[5];
            if (_vchConfigDTO.SelfNotificationNo == null || _vchConfigDTO.SelfNotificationNo.Length < 5)
                _vchConfigDTO.SelfNotificationNo = new string[5];

            // Same slot layout as SMS; the self contact goes to SelfNotificationNo.
            _vchConfigDTO.NotificationFormatName[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToSendNotification[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowOptionToSendNotification[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SendNotificationToParty[_selectedFormatIndex] = SendToParty == "Y";
            _vchConfigDTO.SendNotificationToSelf[_selectedFormatIndex] = SendToSelf == "Y";
            _vchConfigDTO.SendNotificationToBroker[_selectedFormatIndex] = SendToBroker == "Y";
            _vchConfigDTO.SelfNotificationNo[_selectedFormatIndex] = SelfContact ?? "";
        }

        /// <summary>
        /// Called when the user selects a different format from the "Select Format" dropdown.
        /// Updates the selected index and label, then loads the data for the new format.
        /// </summary>
        private void onFormatSelectionChanged()
        {
            // Parse format index from "Format X"
            int newFormatIndex = 1;
            // Only text starting with "Format " is parsed; anything else leaves the index at 1.
            if (!string.IsNullOrEmpty(_selectFormat) && _selectFormat.StartsWith("Format "))
            {
                // Substring(7) drops the seven characters of "Format ", so "Format 3" gives 3. A
                // failed parse sets newFormatIndex to 0, which the clamp turns into 1, and "Format
                // 9" is clamped to 4.
                int.TryParse(_selectFormat.Substring(7), out newFormatIndex);
            }
            if (newFormatIndex < 1) newFormatIndex = 1;
            if (newFormatIndex > 4) newFormatIndex = 4;

            // Set before the load so that later saves write the fields into this slot.
            _selectedFormatIndex = newFormatIndex;

            // Update format name label
            switch (_configType)
            {
                // The label names the format number and the fields are filled from that slot.
                // Accounting and inventory have no case here, and the setters never route them to
                // this method.
                case CONFIG_PRINT_INVOICE:
                    FormatNameLabel = $"Printing Invoice Format {newFormatIndex}";
                    loadInvoiceFormatData(newFormatIndex);
                    break;
                case CONFIG_SMS:
                    FormatNameLabel = $"PDF Attachment Format {newFormatIndex}";
                    loadSmsFormatData(newFormatIndex);
                    break;
                case CONFIG_EMAIL:
                    FormatNameLabel = $"E-Mail Format {newFormatIndex}";
                    loadEmailFormatData(newFormatIndex);
                    break;
                case CONFIG_NOTIFICATION:
                    FormatNameLabel = $"Notification Format {newFormatIndex}";
                    loadNotificationFormatData(newFormatIndex);
                    break;
            }
        }

        /// <summary>
        /// Loads Invoice format data from DTO to form fields for a specific format index.
        /// </summary>
        private void loadInvoiceFormatData(int formatIndex)
        {
            // With no DTO, the fields keep their current values.
            if (_vchConfigDTO == null) return;

            // Each value is read only if its array exists and is long enough for the index;
            // otherwise the field gets a fixed default.
            if (_vchConfigDTO.DocFormatNames != null && _vchConfigDTO.DocFormatNames.Length > formatIndex)
                FormatName = _vchConfigDTO.DocFormatNames[formatIndex] ?? "";
            else
                FormatName = "";

            if (_vchConfigDTO.PromptToPrintDoc != null && _vchConfigDTO.PromptToPrintDoc.Length > formatIndex)
                PromptForPrinting = _vchConfigDTO.PromptToPrintDoc[formatIndex] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            // Assigning ShowOptions here, and SpecifyDefaultCopies below, each recompute the Can
            // Change row. The later assignment sees both loaded values, so the row ends up
            // matching the loaded format.
            if (_vchConfigDTO.ShowPrintOptionsForDoc != null && _vchConfigDTO.ShowPrintOptionsForDoc.Length > formatIndex)
                ShowOptions = _vchConfigDTO.ShowPrintOptionsForDoc[formatIndex] ? "Y" : "N";
            else
                ShowOptions = "Y";

            // A missing array defaults Specify to "N", which also hides the No. of Copies row for
            // invoice.
            if (_vchConfigDTO.SpecifyNoOfCopyDoc != null && _vchConfigDTO.SpecifyNoOfCopyDoc.Length > formatIndex)
                SpecifyDefaultCopies = _vchConfigDTO.SpecifyNoOfCopyDoc[formatIndex] ? "Y" : "N";
            else
                SpecifyDefaultCopies = "N";

            // The stored int is shown as it is, so an unfilled slot in a fresh array shows "0";
            // only a missing or short array gives "1".
            if (_vchConfigDTO.NoOfCopyDoc != null && _vchConfigDTO.NoOfCopyDoc.Length > formatIndex)
                NoOfCopies = _vchConfigDTO.NoOfCopyDoc[formatIndex].ToString();
            else
                NoOfCopies = "1";

            if (_vchConfigDTO.CanChangeNoOfCopyDoc != null && _vchConfigDTO.CanChangeNoOfCopyDoc.Length > formatIndex)
                CanChangeCopies = _vchConfigDTO.CanChangeNoOfCopyDoc[formatIndex] ? "Y" : "N";
            else
                CanChangeCopies = "Y";
        }

        /// <summary>
        /// Loads SMS format data from DTO to form fields for a specific format index.
        /// </summary>
        private void loadSmsFormatData(int formatIndex)
        {
            // Same null guard and bounds rule as the invoice loader.
            if (_vchConfigDTO == null) return;

            if (_vchConfigDTO.SmsFormatName != null && _vchConfigDTO.SmsFormatName.Length > formatIndex)
                FormatName = _vchConfigDTO.SmsFormatName[formatIndex] ?? "";
            else
                FormatName = "";

            if (_vchConfigDTO.PromptToPrintSms != null && _vchConfigDTO.PromptToPrintSms.Length > formatIndex)
                PromptForPrinting = _vchConfigDTO.PromptToPrintSms[formatIndex] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            if (_vchConfigDTO.ShowPrintOptionsForSms != null && _vchConfigDTO.ShowPrintOptionsForSms.Length > formatIndex)
                ShowOptions = _vchConfigDTO.ShowPrintOptionsForSms[formatIndex] ? "Y" : "N";
            else
                ShowOptions = "Y";

            // Missing send flags default to "Y", so a format with no stored data passes the
            // at-least-one-receiver check.
            if (_vchConfigDTO.SendSmsToParty != null && _vchConfigDTO.SendSmsToParty.Length > formatIndex)
                SendToParty = _vchConfigDTO.SendSmsToParty[formatIndex] ? "Y" : "N";
            else
                SendToParty = "Y";

            // Assigning SendToSelf here also shows or hides the self-contact row for this format.
            if (_vchConfigDTO.SendSmsToSelf != null && _vchConfigDTO.SendSmsToSelf.Length > formatIndex)
                SendToSelf = _vchConfigDTO.SendSmsToSelf[formatIndex] ? "Y" : "N";
            else
                SendToSelf = "Y";

            if (_vchConfigDTO.SendSmsToBroker != null && _vchConfigDTO.SendSmsToBroker.Length > formatIndex)
                SendToBroker = _vchConfigDTO.SendSmsToBroker[formatIndex] ? "Y" : "N";
            else
                SendToBroker = "Y";

            // Loaded whether or not the self-contact row ends up visible.
            if (_vchConfigDTO.SelfSmsNo != null && _vchConfigDTO.SelfSmsNo.Length > formatIndex)
                SelfContact = _vchConfigDTO.SelfSmsNo[formatIndex] ?? "";
            else
                SelfContact = "";
        }

        /// <summary>
        /// Loads Email format data from DTO to form fields for a specific format index.
        /// </summary>
        private void loadEmailFormatData(int formatIndex)
        {
            // Same pattern as the SMS loader, reading the e-mail arrays.
            if (_vchConfigDTO == null) return;

            if (_vchConfigDTO.EmailFormatName != null && _vchConfigDTO.EmailFormatName.Length > formatIndex)
                FormatName = _vchConfigDTO.EmailFormatName[formatIndex] ?? "";
            else
                FormatName = "";

            if (_vchConfigDTO.PromptToPrintEmail != null && _vchConfigDTO.PromptToPrintEmail.Length > formatIndex)
                PromptForPrinting = _vchConfigDTO.PromptToPrintEmail[formatIndex] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            if (_vchConfigDTO.ShowPrintOptionsForEmail != null && _vchConfigDTO.ShowPrintOptionsForEmail.Length > formatIndex)
                ShowOptions = _vchConfigDTO.ShowPrintOptionsForEmail[formatIndex] ? "Y" : "N";
            else
                ShowOptions = "Y";

            if (_vchConfigDTO.SendMailToParty != null && _vchConfigDTO.SendMailToParty.Length > formatIndex)
                SendToParty = _vchConfigDTO.SendMailToParty[formatIndex] ? "Y" : "N";
            else
                SendToParty = "Y";

            // Drives the self-contact row, which here holds the self e-mail ID.
            if (_vchConfigDTO.SendEmailToSelf != null && _vchConfigDTO.SendEmailToSelf.Length > formatIndex)
                SendToSelf = _vchConfigDTO.SendEmailToSelf[formatIndex] ? "Y" : "N";
            else
                SendToSelf = "Y";

            if (_vchConfigDTO.SendEmailToBroker != null && _vchConfigDTO.SendEmailToBroker.Length > formatIndex)
                SendToBroker = _vchConfigDTO.SendEmailToBroker[formatIndex] ? "Y" : "N";
            else
                SendToBroker = "Y";

            if (_vchConfigDTO.SelfEmailId != null && _vchConfigDTO.SelfEmailId.Length > formatIndex)
                SelfContact = _vchConfigDTO.SelfEmailId[formatIndex] ?? "";
            else
                SelfContact = "";
        }

        /// <summary>
        /// Loads Notification format data from DTO to form fields for a specific format index.
        /// </summary>
        private void loadNotificationFormatData(int formatIndex)
        {
            // Same pattern as the SMS loader, reading the notification arrays.
            if (_vchConfigDTO == null) return;

            if (_vchConfigDTO.NotificationFormatName != null && _vchConfigDTO.NotificationFormatName.Length > formatIndex)
                FormatName = _vchConfigDTO.NotificationFormatName[formatIndex] ?? "";
            else
                FormatName = "";

            if (_vchConfigDTO.PromptToSendNotification != null && _vchConfigDTO.PromptToSendNotification.Length > formatIndex)
                PromptForPrinting = _vchConfigDTO.PromptToSendNotification[formatIndex] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            if (_vchConfigDTO.ShowOptionToSendNotification != null && _vchConfigDTO.ShowOptionToSendNotification.Length > formatIndex)
                ShowOptions = _vchConfigDTO.ShowOptionToSendNotification[formatIndex] ? "Y" : "N";
            else
                ShowOptions = "Y";

            if (_vchConfigDTO.SendNotificationToParty != null && _vchConfigDTO.SendNotificationToParty.Length > formatIndex)
                SendToParty = _vchConfigDTO.SendNotificationToParty[formatIndex] ? "Y" : "N";
            else
                SendToParty = "Y";

            // Drives the self-contact row, which holds the self mobile number for notifications.
            if (_vchConfigDTO.SendNotificationToSelf != null && _vchConfigDTO.SendNotificationToSelf.Length > formatIndex)
                SendToSelf = _vchConfigDTO.SendNotificationToSelf[formatIndex] ? "Y" : "N";
            else
                SendToSelf = "Y";

            if (_vchConfigDTO.SendNotificationToBroker != null && _vchConfigDTO.SendNotificationToBroker.Length > formatIndex)
                SendToBroker = _vchConfigDTO.SendNotificationToBroker[formatIndex] ? "Y" : "N";
            else
                SendToBroker = "Y";

            if (_vchConfigDTO.SelfNotificationNo != null && _vchConfigDTO.SelfNotificationNo.Length > formatIndex)
                SelfContact = _vchConfigDTO.SelfNotificationNo[formatIndex] ?? "";
            else
                SelfContact = "";
        }

        /// <summary>
        /// Called by executeSave after saveCurrentFormatData and validation. The per-format block
        /// writes the selected slot exactly as saveCurrentInvoiceFormatData does; only this method
        /// writes the format count and the invoice-wide FreezePrintFormat.
        /// </summary>
        private void saveInvoiceConfig()
        {
            // Parse NoOfFormats
            if (!int.TryParse(NoOfFormats, out int noOfFormats))
                noOfFormats = 1;
            // validateForSave has already confirmed that the text parses to 1..4, so executeSave
            // never reaches the fallback of 1.
            _vchConfigDTO.NoOfFormats = noOfFormats;

            // Ensure array sizes are sufficient
            if (_vchConfigDTO.DocFormatNames == null || _vchConfigDTO.DocFormatNames.Length < 5)
                _vchConfigDTO.DocFormatNames = new string[5];
            if (_vchConfigDTO.PromptToPrintDoc == null || _vchConfigDTO.PromptToPrintDoc.Length < 5)
                _vchConfigDTO.PromptToPrintDoc = new bool[5];
            if (_vchConfigDTO.ShowPrintOptionsForDoc == null || _vchConfigDTO.ShowPrintOptionsForDoc.Length < 5)
                _vchConfigDTO.ShowPrintOptionsForDoc = new bool[5];
            if (_vchConfigDTO.NoOfCopyDoc == null || _vchConfigDTO.NoOfCopyDoc.Length < 5)
                _vchConfigDTO.NoOfCopyDoc = new int[5];
            if (_vchConfigDTO.SpecifyNoOfCopyDoc == null || _vchConfigDTO.SpecifyNoOfCopyDoc.Length < 5)
                _vchConfigDTO.SpecifyNoOfCopyDoc = new bool[5];
            if (_vchConfigDTO.CanChangeNoOfCopyDoc == null || _vchConfigDTO.CanChangeNoOfCopyDoc.Length < 5)
                _vchConfigDTO.CanChangeNoOfCopyDoc = new bool[5];

            // Apply current form fields to the selected format in the DTO
            _vchConfigDTO.DocFormatNames[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToPrintDoc[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForDoc[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SpecifyNoOfCopyDoc[_selectedFormatIndex] = SpecifyDefaultCopies == "Y";

            // Parse copies
            if (int.TryParse(NoOfCopies, out int copies))
            {
                _vchConfigDTO.NoOfCopyDoc[_selectedFormatIndex] = copies;
            }

            _vchConfigDTO.CanChangeNoOfCopyDoc[_selectedFormatIndex] = CanChangeCopies == "Y";
            // A single flag for invoices, not stored per format.
            _vchConfigDTO.FreezePrintFormat = FreezeFormat == "Y";
        }

        /// <summary>
        /// Accounting has one set of values; the chosen server format name goes to FaVchFormatName,
        /// with null stored as an empty string.
        /// </summary>
        private void saveAccountingConfig()
        {
            _vchConfigDTO.FaVchFormatName = SelectFormat ?? "";
            _vchConfigDTO.PromptToPrintFaVch = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForFaVch = ShowOptions == "Y";
            _vchConfigDTO.SpecifyNoOfCopyForFaVch = SpecifyDefaultCopies == "Y";

            // Non-numeric copies text leaves the previous NoOfCopyForFaVch unchanged.
            if (int.TryParse(NoOfCopies, out int copies))
            {
                _vchConfigDTO.NoOfCopyForFaVch = copies;
            }

            _vchConfigDTO.CanChangeNoOfCopyForFaVch = CanChangeCopies == "Y";
        }

        /// <summary>
        /// Same as accounting but without a format name; non-numeric copies text leaves
        /// NoOfCopyForInvVch unchanged.
        /// </summary>
        private void saveInventoryConfig()
        {
            _vchConfigDTO.PromptToPrintInvVch = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForInvVch = ShowOptions == "Y";
            _vchConfigDTO.SpecifyNoOfCopyForInvVch = SpecifyDefaultCopies == "Y";

            if (int.TryParse(NoOfCopies, out int copies))
            {
                _vchConfigDTO.NoOfCopyForInvVch = copies;
            }

            _vchConfigDTO.CanChangeNoOfCopyForInvVch = CanChangeCopies == "Y";
        }

        /// <summary>
        /// Same structure as saveInvoiceConfig: the count, slot arrays sized to 5, the selected
        /// slot, then the SMS-wide freeze flag.
        /// </summary>
        private void saveSMSConfig()
        {
            // Parse NoOfFormats
            if (!int.TryParse(NoOfFormats, out int noOfFormats))
                noOfFormats = 1;
            // Stored in NoOfSmsFormats; loadSMSConfig reads it back and treats 0 or less as 1.
            _vchConfigDTO.NoOfSmsFormats = noOfFormats;

            // Ensure array sizes are sufficient
            if (_vchConfigDTO.SmsFormatName == null || _vchConfigDTO.SmsFormatName.Length < 5)
                _vchConfigDTO.SmsFormatName = new string[5];
            if (_vchConfigDTO.PromptToPrintSms == null || _vchConfigDTO.PromptToPrintSms.Length < 5)
                _vchConfigDTO.PromptToPrintSms = new bool[5];
            if (_vchConfigDTO.ShowPrintOptionsForSms == null || _vchConfigDTO.ShowPrintOptionsForSms.Length < 5)
                _vchConfigDTO.ShowPrintOptionsForSms = new bool[5];
            if (_vchConfigDTO.SendSmsToParty == null || _vchConfigDTO.SendSmsToParty.Length < 5)
                _vchConfigDTO.SendSmsToParty = new bool[5];
            if (_vchConfigDTO.SendSmsToSelf == null || _vchConfigDTO.SendSmsToSelf.Length < 5)
                _vchConfigDTO.SendSmsToSelf = new bool[5];
            if (_vchConfigDTO.SendSmsToBroker == null || _vchConfigDTO.SendSmsToBroker.Length < 5)
                _vchConfigDTO.SendSmsToBroker = new bool[5];
            if (_vchConfigDTO.SelfSmsNo == null || _vchConfigDTO.SelfSmsNo.Length < 5)
                _vchConfigDTO.SelfSmsNo = new string[5];

            // Apply current form fields to the selected format in the DTO
            _vchConfigDTO.SmsFormatName[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToPrintSms[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForSms[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SendSmsToParty[_selectedFormatIndex] = SendToParty == "Y";
            _vchConfigDTO.SendSmsToSelf[_selectedFormatIndex] = SendToSelf == "Y";
            _vchConfigDTO.SendSmsToBroker[_selectedFormatIndex] = SendToBroker == "Y";
            _vchConfigDTO.SelfSmsNo[_selectedFormatIndex] = SelfContact ?? "";
            // One freeze flag covers all SMS formats.
            _vchConfigDTO.FreezeSmsFormat = FreezeFormat == "Y";
        }

        /// <summary>
        /// Same structure as saveSMSConfig, using the e-mail arrays and ending with
        /// FreezeEmailFormat.
        /// </summary>
        private void saveEmailConfig()
        {
            // Parse NoOfFormats
            if (!int.TryParse(NoOfFormats, out int noOfFormats))
                noOfFormats = 1;
            // Stored in NoOfEmailFormats and read back by loadEmailConfig.
            _vchConfigDTO.NoOfEmailFormats = noOfFormats;

            // Ensure array sizes are sufficient
            if (_vchConfigDTO.EmailFormatName == null || _vchConfigDTO.EmailFormatName.Length < 5)
                _vchConfigDTO.EmailFormatName = new string[5];
            if (_vchConfigDTO.PromptToPrintEmail == null || _vchConfigDTO.PromptToPrintEmail.Length < 5)
                _vchConfigDTO.PromptToPrintEmail = new bool[5];
            if (_vchConfigDTO.ShowPrintOptionsForEmail == null || _vchConfigDTO.ShowPrintOptionsForEmail.Length < 5)
                _vchConfigDTO.ShowPrintOptionsForEmail = new bool[5];
            if (_vchConfigDTO.SendMailToParty == null || _vchConfigDTO.SendMailToParty.Length < 5)
                _vchConfigDTO.SendMailToParty = new bool[5];
            if (_vchConfigDTO.SendEmailToSelf == null || _vchConfigDTO.SendEmailToSelf.Length < 5)
                _vchConfigDTO.SendEmailToSelf = new bool[5];
            if (_vchConfigDTO.SendEmailToBroker == null || _vchConfigDTO.SendEmailToBroker.Length < 5)
                _vchConfigDTO.SendEmailToBroker = new bool[5];
            if (_vchConfigDTO.SelfEmailId == null || _vchConfigDTO.SelfEmailId.Length < 5)
                _vchConfigDTO.SelfEmailId = new string[5];

            // Apply current form fields to the selected format in the DTO
            _vchConfigDTO.EmailFormatName[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToPrintEmail[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowPrintOptionsForEmail[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SendMailToParty[_selectedFormatIndex] = SendToParty == "Y";
            _vchConfigDTO.SendEmailToSelf[_selectedFormatIndex] = SendToSelf == "Y";
            _vchConfigDTO.SendEmailToBroker[_selectedFormatIndex] = SendToBroker == "Y";
            _vchConfigDTO.SelfEmailId[_selectedFormatIndex] = SelfContact ?? "";
            _vchConfigDTO.FreezeEmailFormat = FreezeFormat == "Y";
        }

        /// <summary>
        /// Same structure as saveSMSConfig, using the notification arrays and ending with
        /// FreezeNotificationFormat.
        /// </summary>
        private void saveNotificationConfig()
        {
            // Parse NoOfFormats
            if (!int.TryParse(NoOfFormats, out int noOfFormats))
                noOfFormats = 1;
            // Stored in NoOfNotificationFormat and read back by loadNotificationConfig.
            _vchConfigDTO.NoOfNotificationFormat = noOfFormats;

            // Ensure array sizes are sufficient
            if (_vchConfigDTO.NotificationFormatName == null || _vchConfigDTO.NotificationFormatName.Length < 5)
                _vchConfigDTO.NotificationFormatName = new string[5];
            if (_vchConfigDTO.PromptToSendNotification == null || _vchConfigDTO.PromptToSendNotification.Length < 5)
                _vchConfigDTO.PromptToSendNotification = new bool[5];
            if (_vchConfigDTO.ShowOptionToSendNotification == null || _vchConfigDTO.ShowOptionToSendNotification.Length < 5)
                _vchConfigDTO.ShowOptionToSendNotification = new bool[5];
            if (_vchConfigDTO.SendNotificationToParty == null || _vchConfigDTO.SendNotificationToParty.Length < 5)
                _vchConfigDTO.SendNotificationToParty = new bool[5];
            if (_vchConfigDTO.SendNotificationToSelf == null || _vchConfigDTO.SendNotificationToSelf.Length < 5)
                _vchConfigDTO.SendNotificationToSelf = new bool[5];
            if (_vchConfigDTO.SendNotificationToBroker == null || _vchConfigDTO.SendNotificationToBroker.Length < 5)
                _vchConfigDTO.SendNotificationToBroker = new bool[5];
            if (_vchConfigDTO.SelfNotificationNo == null || _vchConfigDTO.SelfNotificationNo.Length < 5)
                _vchConfigDTO.SelfNotificationNo = new string[5];

            // Apply current form fields to the selected format in the DTO
            _vchConfigDTO.NotificationFormatName[_selectedFormatIndex] = FormatName ?? "";
            _vchConfigDTO.PromptToSendNotification[_selectedFormatIndex] = PromptForPrinting == "Y";
            _vchConfigDTO.ShowOptionToSendNotification[_selectedFormatIndex] = ShowOptions == "Y";
            _vchConfigDTO.SendNotificationToParty[_selectedFormatIndex] = SendToParty == "Y";
            _vchConfigDTO.SendNotificationToSelf[_selectedFormatIndex] = SendToSelf == "Y";
            _vchConfigDTO.SendNotificationToBroker[_selectedFormatIndex] = SendToBroker == "Y";
            _vchConfigDTO.SelfNotificationNo[_selectedFormatIndex] = SelfContact ?? "";
            _vchConfigDTO.FreezeNotificationFormat = FreezeFormat == "Y";
        }

        #endregion

        #region Data Loading Methods

        /// <summary>
        /// Sets the data and populates the form fields from the VchConfigDTO.
        /// </summary>
        /// <param name="vchConfigDTO">The VchConfigDTO object containing printing configuration</param>
        /// <param name="vchType">The voucher type</param>
        /// <param name="code">The code parameter</param>
        public void SetData(VchConfigDTO vchConfigDTO, int vchType, long code)
        {
            // The fields are assigned before the null check, so passing null detaches the DTO and
            // makes later saves do nothing, while FormatList and the form fields keep their
            // previous contents.
            _vchConfigDTO = vchConfigDTO;
            _vchType = vchType;
            _code = code;

            if (_vchConfigDTO == null) return;

            // Update FormatList with the formats available for this voucher type
            updateFormatList();

            // Load data based on config type
            switch (_configType)
            {
                case CONFIG_PRINT_INVOICE:
                    loadInvoiceConfig();
                    break;
                // Runs after updateFormatList, so the loaded accounting format name is announced
                // only after FormatList holds the server names.
                case CONFIG_PRINT_ACCOUNTING:
                    loadAccountingConfig();
                    break;
                case CONFIG_PRINT_INVENTORY:
                    loadInventoryConfig();
                    break;
                case CONFIG_SMS:
                    loadSMSConfig();
                    break;
                case CONFIG_EMAIL:
                    loadEmailConfig();
                    break;
                case CONFIG_NOTIFICATION:
                    loadNotificationConfig();
                    break;
            }
        }

        /// <summary>
        /// Gets the data from the form and returns it as a VchConfigDTO
        /// </summary>
        /// <returns>VchConfigDTO with current form values</returns>
        public VchConfigDTO GetData()
        {
            // Returns the same instance passed to SetData, with whatever executeSave and format
            // switches have written into it. Edits made since the last switch or save are not in
            // it yet, and before SetData the result is null.
            return _vchConfigDTO;
        }

        /// <summary>
        /// Updates FormatList from the master service.
        /// Called from SetData() based on vchType and config type mapping.
        /// </summary>
        private void updateFormatList()
        {
            // Any exception from the id mapping or the service is caught and dropped, leaving
            // FormatList as it stood at that point: empty if the mapping threw, just "STANDARD" if
            // the fetch threw, or partly filled if adding failed midway.
            try
            {
                // Cleared in place, so a ComboBox bound through SelectFormatItemsSource keeps the
                // same collection.
                FormatList.Clear();

                // Map voucher type to PrintRelatedId
                int prId = 0;
                bool isAccounting = _configType == CONFIG_PRINT_ACCOUNTING;
                // prId comes from CommonFnc.vchType2PRID, given the voucher type stored by SetData
                // and whether this is the accounting configuration; it is passed straight to
                // GetAllPRFormats.
                prId = CommonFnc.vchType2PRID(_vchType, isAccounting);

                // Map config type to srf_type: 0=Print/Invoice, 1=SMS, 2=Email, 5=Notification
                int srfTypeFilter = 0;
                switch (_configType)
                {
                    case CONFIG_PRINT_INVENTORY:
                    case CONFIG_PRINT_INVOICE:
                    case CONFIG_PRINT_ACCOUNTING:
                        srfTypeFilter = 0;
                        break;
                    case CONFIG_SMS:
                        srfTypeFilter = 1;
                        break;
                    case CONFIG_EMAIL:
                        srfTypeFilter = 2;
                        break;
                    case CONFIG_NOTIFICATION:
                        srfTypeFilter = 5;
                        break;
                }

                // Always add built-in "STANDARD" first
                FormatList.Add("STANDARD");

                // Fetch custom format names
                if (_masterService != null)
                {
                    // Server names are appended after "STANDARD" in the order returned, without a
                    // duplicate check; a null result leaves just "STANDARD".
                    var customFormats = _masterService.GetAllPRFormats(prId, srfTypeFilter);
                    if (customFormats != null)
                    {
                        foreach (var format in customFormats)
                        {
                            FormatList.Add(format);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // On any error, keep whatever has been added to the list so far
            }
        }

        #region Load Methods for Each Config Type

        /// <summary>
        /// Always starts on Format 1. It sets _noOfFormats, _selectFormat and _selectedFormatIndex
        /// directly instead of going through the setters. The setters would first save the current
        /// form fields into slot 1, which _selectedFormatIndex already points at after
        /// construction, and that would overwrite the DTO's stored values with the form defaults.
        /// </summary>
        private void loadInvoiceConfig()
        {
            // Number of Formats - update FormatSelectionList and auto-select Format 1
            int numFormats = _vchConfigDTO.NoOfFormats;
            // Clamp to valid range (1-4)
            if (numFormats < 1) numFormats = 1;
            // Example: a stored count of 0 or less becomes 1 and 7 becomes 4; a stored 3 gives "3"
            // and the entries Format 1 to Format 3.
            if (numFormats > 4) numFormats = 4;
            _noOfFormats = numFormats.ToString();
            // Raised by hand because the backing field was set directly; for the same reason the
            // list is rebuilt here rather than by updateFormatSelectionList.
            OnPropertyChanged(nameof(NoOfFormats));

            // Populate FormatSelectionList based on NoOfFormats and auto-select Format 1
            FormatSelectionList.Clear();
            for (int i = 1; i <= numFormats; i++)
            {
                FormatSelectionList.Add($"Format {i}");
            }

            // Set SelectFormat to Format 1 and update selected index
            _selectedFormatIndex = 1;
            _selectFormat = "Format 1";
            // Notifies the view of the new selection without running the SelectFormat setter's
            // save-and-load.
            OnPropertyChanged(nameof(SelectFormat));

            // Format Name
            FormatNameLabel = $"Printing Invoice Format 1";
            // These field reads match loadInvoiceFormatData at index 1, with the same defaults;
            // FreezeFormat follows because it is not stored per format.
            if (_vchConfigDTO.DocFormatNames != null && _vchConfigDTO.DocFormatNames.Length > 1)
                FormatName = _vchConfigDTO.DocFormatNames[1] ?? "";
            else
                FormatName = "";

            // Prompt for Printing
            if (_vchConfigDTO.PromptToPrintDoc != null && _vchConfigDTO.PromptToPrintDoc.Length > 1)
                PromptForPrinting = _vchConfigDTO.PromptToPrintDoc[1] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            // Show Options
            if (_vchConfigDTO.ShowPrintOptionsForDoc != null && _vchConfigDTO.ShowPrintOptionsForDoc.Length > 1)
                ShowOptions = _vchConfigDTO.ShowPrintOptionsForDoc[1] ? "Y" : "N";
            else
                ShowOptions = "Y";

            // Specify No. of Copies
            if (_vchConfigDTO.SpecifyNoOfCopyDoc != null && _vchConfigDTO.SpecifyNoOfCopyDoc.Length > 1)
                SpecifyDefaultCopies = _vchConfigDTO.SpecifyNoOfCopyDoc[1] ? "Y" : "N";
            else
                SpecifyDefaultCopies = "N";

            // No. of Copies
            if (_vchConfigDTO.NoOfCopyDoc != null && _vchConfigDTO.NoOfCopyDoc.Length > 1)
                NoOfCopies = _vchConfigDTO.NoOfCopyDoc[1].ToString();
            else
                NoOfCopies = "1";

            // Can Change No. of Copies
            if (_vchConfigDTO.CanChangeNoOfCopyDoc != null && _vchConfigDTO.CanChangeNoOfCopyDoc.Length > 1)
                CanChangeCopies = _vchConfigDTO.CanChangeNoOfCopyDoc[1] ? "Y" : "N";
            else
                CanChangeCopies = "Y";

            // Freeze Format
            FreezeFormat = _vchConfigDTO.FreezePrintFormat ? "Y" : "N";
        }

        /// <summary>
        /// Has no slots. _selectFormat is set directly so the setter's format logic is skipped, a
        /// null name becomes an empty string, and a stored copy count of 0 or less is shown as "1".
        /// </summary>
        private void loadAccountingConfig()
        {
            // Select Format (this is the default format name for accounting)
            _selectFormat = _vchConfigDTO.FaVchFormatName ?? "";
            OnPropertyChanged(nameof(SelectFormat));  // Notify UI to update ComboBox selection

            // Prompt for Printing
            PromptForPrinting = _vchConfigDTO.PromptToPrintFaVch ? "Y" : "N";

            // Show Options
            ShowOptions = _vchConfigDTO.ShowPrintOptionsForFaVch ? "Y" : "N";

            // Specify No. of Copies
            SpecifyDefaultCopies = _vchConfigDTO.SpecifyNoOfCopyForFaVch ? "Y" : "N";

            // No. of Copies
            NoOfCopies = _vchConfigDTO.NoOfCopyForFaVch > 0 ? _vchConfigDTO.NoOfCopyForFaVch.ToString() : "1";

            // Can Change No. of Copies
            CanChangeCopies = _vchConfigDTO.CanChangeNoOfCopyForFaVch ? "Y" : "N";
        }

        /// <summary>
        /// Same as accounting but without a format name; a stored copy count of 0 or less is shown
        /// as "1".
        /// </summary>
        private void loadInventoryConfig()
        {
            // Prompt for Printing
            PromptForPrinting = _vchConfigDTO.PromptToPrintInvVch ? "Y" : "N";

            // Show Options
            ShowOptions = _vchConfigDTO.ShowPrintOptionsForInvVch ? "Y" : "N";

            // Specify No. of Copies
            SpecifyDefaultCopies = _vchConfigDTO.SpecifyNoOfCopyForInvVch ? "Y" : "N";

            // No. of Copies
            NoOfCopies = _vchConfigDTO.NoOfCopyForInvVch > 0 ? _vchConfigDTO.NoOfCopyForInvVch.ToString() : "1";

            // Can Change No. of Copies
            CanChangeCopies = _vchConfigDTO.CanChangeNoOfCopyForInvVch ? "Y" : "N";
        }

        /// <summary>
        /// Mirrors loadInvoiceConfig: backing fields are set directly so nothing from the form is
        /// saved into slot 1 before it is loaded, and the view is notified by hand.
        /// </summary>
        private void loadSMSConfig()
        {
            // Number of Formats - update FormatSelectionList and auto-select Format 1
            int numFormats = (_vchConfigDTO.NoOfSmsFormats > 0) ? _vchConfigDTO.NoOfSmsFormats : 1;
            // Clamp to valid range (1-4)
            if (numFormats < 1) numFormats = 1;
            // A stored count of 0 or less was already replaced by 1 above, so only the upper clamp
            // can change the value here; e.g. 6 becomes 4.
            if (numFormats > 4) numFormats = 4;
            _noOfFormats = numFormats.ToString();
            OnPropertyChanged(nameof(NoOfFormats));

            // Populate FormatSelectionList based on NoOfFormats and auto-select Format 1
            FormatSelectionList.Clear();
            for (int i = 1; i <= numFormats; i++)
            {
                FormatSelectionList.Add($"Format {i}");
            }

            // Set SelectFormat to Format 1 and update selected index
            _selectedFormatIndex = 1;
            // Format 1 is selected after every load, whatever was selected before.
            _selectFormat = "Format 1";
            OnPropertyChanged(nameof(SelectFormat));

            // Format Name (at index 1 for SMS)
            FormatNameLabel = $"PDF Attachment Format 1";
            // Index 1 is read for every field, matching loadSmsFormatData(1); FreezeFormat is
            // loaded last because it is an SMS-wide flag.
            if (_vchConfigDTO.SmsFormatName != null && _vchConfigDTO.SmsFormatName.Length > 1)
                FormatName = _vchConfigDTO.SmsFormatName[1] ?? "";
            else
                FormatName = "";

            // Prompt for Printing (at index 1 for SMS)
            if (_vchConfigDTO.PromptToPrintSms != null && _vchConfigDTO.PromptToPrintSms.Length > 1)
                PromptForPrinting = _vchConfigDTO.PromptToPrintSms[1] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            // Show Options (at index 1 for SMS)
            if (_vchConfigDTO.ShowPrintOptionsForSms != null && _vchConfigDTO.ShowPrintOptionsForSms.Length > 1)
                ShowOptions = _vchConfigDTO.ShowPrintOptionsForSms[1] ? "Y" : "N";
            else
                ShowOptions = "Y";

            // Send to Party (at index 1 for SMS)
            if (_vchConfigDTO.SendSmsToParty != null && _vchConfigDTO.SendSmsToParty.Length > 1)
                SendToParty = _vchConfigDTO.SendSmsToParty[1] ? "Y" : "N";
            else
                SendToParty = "Y";

            // Send to Self (at index 1 for SMS)
            if (_vchConfigDTO.SendSmsToSelf != null && _vchConfigDTO.SendSmsToSelf.Length > 1)
                SendToSelf = _vchConfigDTO.SendSmsToSelf[1] ? "Y" : "N";
            else
                SendToSelf = "Y";

            // Send to Broker (at index 1 for SMS)
            if (_vchConfigDTO.SendSmsToBroker != null && _vchConfigDTO.SendSmsToBroker.Length > 1)
                SendToBroker = _vchConfigDTO.SendSmsToBroker[1] ? "Y" : "N";
            else
                SendToBroker = "Y";

            // Self Contact (Self SMS No) at index 1 for SMS
            if (_vchConfigDTO.SelfSmsNo != null && _vchConfigDTO.SelfSmsNo.Length > 1)
                SelfContact = _vchConfigDTO.SelfSmsNo[1] ?? "";
            else
                SelfContact = "";

            // Freeze Format
            FreezeFormat = _vchConfigDTO.FreezeSmsFormat ? "Y" : "N";
        }

        /// <summary>
        /// Same steps as loadSMSConfig, using the e-mail arrays and NoOfEmailFormats.
        /// </summary>
        private void loadEmailConfig()
        {
            // Number of Formats - update FormatSelectionList and auto-select Format 1
            int numFormats = (_vchConfigDTO.NoOfEmailFormats > 0) ? _vchConfigDTO.NoOfEmailFormats : 1;
            // Clamp to valid range (1-4)
            if (numFormats < 1) numFormats = 1;
            // Only the upper clamp has any effect, since values of 0 or less became 1 above.
            if (numFormats > 4) numFormats = 4;
            _noOfFormats = numFormats.ToString();
            OnPropertyChanged(nameof(NoOfFormats));

            // Populate FormatSelectionList based on NoOfFormats and auto-select Format 1
            FormatSelectionList.Clear();
            for (int i = 1; i <= numFormats; i++)
            {
                FormatSelectionList.Add($"Format {i}");
            }

            // Set SelectFormat to Format 1 and update selected index
            _selectedFormatIndex = 1;
            _selectFormat = "Format 1";
            OnPropertyChanged(nameof(SelectFormat));

            // Format Name (at index 1 for Email)
            FormatNameLabel = $"E-Mail Format 1";
            // Reads index 1, matching loadEmailFormatData(1), and then the e-mail-wide freeze
            // flag.
            if (_vchConfigDTO.EmailFormatName != null && _vchConfigDTO.EmailFormatName.Length > 1)
                FormatName = _vchConfigDTO.EmailFormatName[1] ?? "";
            else
                FormatName = "";

            // Prompt for Printing (at index 1 for Email)
            if (_vchConfigDTO.PromptToPrintEmail != null && _vchConfigDTO.PromptToPrintEmail.Length > 1)
                PromptForPrinting = _vchConfigDTO.PromptToPrintEmail[1] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            // Show Options (at index 1 for Email)
            if (_vchConfigDTO.ShowPrintOptionsForEmail != null && _vchConfigDTO.ShowPrintOptionsForEmail.Length > 1)
                ShowOptions = _vchConfigDTO.ShowPrintOptionsForEmail[1] ? "Y" : "N";
            else
                ShowOptions = "Y";

            // Send to Party (at index 1 for Email)
            if (_vchConfigDTO.SendMailToParty != null && _vchConfigDTO.SendMailToParty.Length > 1)
                SendToParty = _vchConfigDTO.SendMailToParty[1] ? "Y" : "N";
            else
                SendToParty = "Y";

            // Send to Self (BCC) (at index 1 for Email)
            if (_vchConfigDTO.SendEmailToSelf != null && _vchConfigDTO.SendEmailToSelf.Length > 1)
                SendToSelf = _vchConfigDTO.SendEmailToSelf[1] ? "Y" : "N";
            else
                SendToSelf = "Y";

            // Send to Broker (CC) (at index 1 for Email)
            if (_vchConfigDTO.SendEmailToBroker != null && _vchConfigDTO.SendEmailToBroker.Length > 1)
                SendToBroker = _vchConfigDTO.SendEmailToBroker[1] ? "Y" : "N";
            else
                SendToBroker = "Y";

            // Self Contact (Self Email ID) at index 1 for Email
            if (_vchConfigDTO.SelfEmailId != null && _vchConfigDTO.SelfEmailId.Length > 1)
                SelfContact = _vchConfigDTO.SelfEmailId[1] ?? "";
            else
                SelfContact = "";

            // Freeze Format
            FreezeFormat = _vchConfigDTO.FreezeEmailFormat ? "Y" : "N";
        }

        /// <summary>
        /// Same steps as loadSMSConfig, using the notification arrays and NoOfNotificationFormat.
        /// </summary>
        private void loadNotificationConfig()
        {
            // Number of Formats - update FormatSelectionList and auto-select Format 1
            int numFormats = (_vchConfigDTO.NoOfNotificationFormat > 0) ? _vchConfigDTO.NoOfNotificationFormat : 1;
            // Clamp to valid range (1-4)
            if (numFormats < 1) numFormats = 1;
            // Same clamp; e.g. a stored 5 gives "4" and four entries.
            if (numFormats > 4) numFormats = 4;
            _noOfFormats = numFormats.ToString();
            OnPropertyChanged(nameof(NoOfFormats));

            // Populate FormatSelectionList based on NoOfFormats and auto-select Format 1
            FormatSelectionList.Clear();
            for (int i = 1; i <= numFormats; i++)
            {
                FormatSelectionList.Add($"Format {i}");
            }

            // Set SelectFormat to Format 1 and update selected index
            _selectedFormatIndex = 1;
            _selectFormat = "Format 1";
            OnPropertyChanged(nameof(SelectFormat));

            // Format Name (at index 1 for Notification)
            FormatNameLabel = $"Notification Format 1";
            // Reads index 1, matching loadNotificationFormatData(1), and then the
            // notification-wide freeze flag.
            if (_vchConfigDTO.NotificationFormatName != null && _vchConfigDTO.NotificationFormatName.Length > 1)
                FormatName = _vchConfigDTO.NotificationFormatName[1] ?? "";
            else
                FormatName = "";

            // Prompt for Printing (at index 1 for Notification)
            if (_vchConfigDTO.PromptToSendNotification != null && _vchConfigDTO.PromptToSendNotification.Length > 1)
                PromptForPrinting = _vchConfigDTO.PromptToSendNotification[1] ? "Y" : "N";
            else
                PromptForPrinting = "Y";

            // Show Options (at index 1 for Notification)
            if (_vchConfigDTO.ShowOptionToSendNotification != null && _vchConfigDTO.ShowOptionToSendNotification.Length > 1)
                ShowOptions = _vchConfigDTO.ShowOptionToSendNotification[1] ? "Y" : "N";
            else
                ShowOptions = "Y";

            // Send to Party (at index 1 for Notification)
            if (_vchConfigDTO.SendNotificationToParty != null && _vchConfigDTO.SendNotificationToParty.Length > 1)
                SendToParty = _vchConfigDTO.SendNotificationToParty[1] ? "Y" : "N";
            else
                SendToParty = "Y";

            // Send to Self (at index 1 for Notification)
            if (_vchConfigDTO.SendNotificationToSelf != null && _vchConfigDTO.SendNotificationToSelf.Length > 1)
                SendToSelf = _vchConfigDTO.SendNotificationToSelf[1] ? "Y" : "N";
            else
                SendToSelf = "Y";

            // Send to Broker (at index 1 for Notification)
            if (_vchConfigDTO.SendNotificationToBroker != null && _vchConfigDTO.SendNotificationToBroker.Length > 1)
                SendToBroker = _vchConfigDTO.SendNotificationToBroker[1] ? "Y" : "N";
            else
                SendToBroker = "Y";

            // Self Contact (Self Mobile No) at index 1 for Notification
            if (_vchConfigDTO.SelfNotificationNo != null && _vchConfigDTO.SelfNotificationNo.Length > 1)
                SelfContact = _vchConfigDTO.SelfNotificationNo[1] ?? "";
            else
                SelfContact = "";

            // Freeze Format
            FreezeFormat = _vchConfigDTO.FreezeNotificationFormat ? "Y" : "N";
        }

        #endregion

        #endregion

        #region Command Methods

        /// <summary>
        /// Takes an element of the view. It navigates back when the element's navigation host has
        /// history; otherwise it closes the window containing the element. An argument that is not
        /// a DependencyObject does nothing.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            if (obj is DependencyObject dependencyObject)
            {
                // Returns null when the element is not hosted in a navigation container, which
                // sends control to the window branch.
                var navigationService = System.Windows.Navigation.NavigationService.GetNavigationService(dependencyObject);
                if (navigationService != null && navigationService.CanGoBack)
                {
                    navigationService.GoBack();
                }
                else
                {
                    var window = Window.GetWindow(dependencyObject);
                    // Window.GetWindow returns null for an element not in a window, in which case
                    // nothing happens.
                    window?.Close();
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged and IDataErrorInfo

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so setters call this with no
        /// argument; code that sets a backing field directly passes nameof explicitly.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Null means there is no object-level error; only the per-property indexer reports
        /// problems.
        /// </summary>
        public string Error { get { return null; } }

        /// <summary>
        /// Validates only NoOfFormats and NoOfCopies, for every config type. Blank text gets no
        /// message here: validateForSave catches a blank count, and catches a blank copies count
        /// only when the copies check applies.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(NoOfFormats):
                        if (!string.IsNullOrWhiteSpace(NoOfFormats))
                        {
                            // Example: "0", "5" or "two" gets the message, while "3" gets none.
                            if (!int.TryParse(NoOfFormats, out int noOfFormats) || noOfFormats < 1 || noOfFormats > 4)
                                result = "No. of Formats must be between 1 and 4.";
                        }
                        break;
                    case nameof(NoOfCopies):
                        if (!string.IsNullOrWhiteSpace(NoOfCopies))
                        {
                            // Example: "0" or "1000" gets the message, while "999" passes;
                            // validateForSave checks only the lower bound.
                            if (!int.TryParse(NoOfCopies, out int copies) || copies < 1 || copies > 999)
                                result = "Please enter a valid number of copies (1-999).";
                        }
                        break;
                }
                return result;
            }
        }

        #endregion
    }
}
