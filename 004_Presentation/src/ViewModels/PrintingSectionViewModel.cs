/*
 * Holds the state of a printing-options panel so a view can bind to it. Each setter stores its
 * value and raises PropertyChanged with its own name. Some setters also raise the names of
 * computed properties that derive from them: printer-driver status, item-range field visibility
 * and the price/driver column. The owner supplies the print, preview, export, email, SMS and
 * configure commands and fills the option lists. The IDataErrorInfo indexer validates two numeric
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using Controller.Constants;
using Controller.Printing.DTOs;

namespace Presentation.ViewModels
{
    /// <summary>
    /// IDataErrorInfo lets bound fields show the indexer's messages next to NoOfCopies and
    /// PrintTitleForCopyNo. PropertyChanged is the only signal this class sends outward.
    /// </summary>
    public class PrintingSectionViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When no handler is attached, the null-conditional call does nothing. Every setter below
        /// calls this unconditionally, so assigning the same value again still notifies listeners.
        /// </summary>
        protected void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string sectionNumber;
        public string SectionNumber
        {
            get => sectionNumber;
            set { sectionNumber = value; onPropertyChanged("SectionNumber"); }
        }

        private string sectionTitle;
        public string SectionTitle
        {
            get => sectionTitle;
            set { sectionTitle = value; onPropertyChanged("SectionTitle"); }
        }

        // Format label - bindable so the caption can change per context
        private string formatLabel = "Format for Invoice Printing";
        public string FormatLabel
        {
            get => formatLabel;
            set { formatLabel = value; onPropertyChanged("FormatLabel"); }
        }

        private bool showFormatForInvoicePrinting;
        public bool ShowFormatForInvoicePrinting
        {
            get => showFormatForInvoicePrinting;
            set { showFormatForInvoicePrinting = value; onPropertyChanged("ShowFormatForInvoicePrinting"); }
        }

        private bool showPrintingOptionsCaption = true;
        public bool ShowPrintingOptionsCaption
        {
            get => showPrintingOptionsCaption;
            set { showPrintingOptionsCaption = value; onPropertyChanged("ShowPrintingOptionsCaption"); }
        }

        private bool showPrintPaymentAdviceFor = false;
        public bool ShowPrintPaymentAdviceFor
        {
            get => showPrintPaymentAdviceFor;
            set { showPrintPaymentAdviceFor = value; onPropertyChanged("ShowPrintPaymentAdviceFor"); }
        }

        private bool showSortAccounts;
        public bool ShowSortAccounts
        {
            get => showSortAccounts;
            set { showSortAccounts = value; onPropertyChanged("ShowSortAccounts"); }
        }

        private bool showPrintTitleForCopyNo;
        public bool ShowPrintTitleForCopyNo
        {
            get => showPrintTitleForCopyNo;
            set { showPrintTitleForCopyNo = value; onPropertyChanged("ShowPrintTitleForCopyNo"); }
        }

        private bool showDSCPrinting;
        public bool ShowDSCPrinting
        {
            get => showDSCPrinting;
            set { showDSCPrinting = value; onPropertyChanged("ShowDSCPrinting"); }
        }

        private bool dscPrintSelected = false;
        public bool DSCPrintSelected
        {
            get => dscPrintSelected;
            set { dscPrintSelected = value; onPropertyChanged("DSCPrintSelected"); }
        }

        private string dscPrintingText = "No";
        public string DSCPrintingText
        {
            get => dscPrintingText;
            set
            {
                dscPrintingText = value;
                onPropertyChanged("DSCPrintingText");
                // The flag follows the text through a case-insensitive match on "Yes": "yes" or
                // "YES" set DSCPrintSelected to true, while "No", any other text or null set it to
                // false. Setting DSCPrintSelected directly does not change this text, so the link
                // runs one way only.
                DSCPrintSelected = string.Equals(value, "Yes", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Separate from ShowDrivers below; only ShowDrivers takes part in the printer-driver
        /// checks.
        /// </summary>
        private bool showDriversAndCopies = true;
        public bool ShowDriversAndCopies
        {
            get => showDriversAndCopies;
            set { showDriversAndCopies = value; onPropertyChanged("ShowDriversAndCopies"); }
        }

        private bool _showDrivers = true;
        public bool ShowDrivers
        {
            get => _showDrivers;
            // IsPrinterDriverSelected and ShowPrinterDriverWarning are computed from this flag, so
            // they are raised here too. Without these extra notifications, bound views would keep
            // showing a stale driver status after the flag changes.
            set { _showDrivers = value; onPropertyChanged("ShowDrivers"); onPropertyChanged("IsPrinterDriverSelected"); onPropertyChanged("ShowPrinterDriverWarning"); }
        }

        private bool isFormatPopupOpen;
        public bool IsFormatPopupOpen
        {
            get => isFormatPopupOpen;
            set { isFormatPopupOpen = value; onPropertyChanged("IsFormatPopupOpen"); }
        }

        private bool isPaymentAdvicePopupOpen;
        public bool IsPaymentAdvicePopupOpen
        {
            get => isPaymentAdvicePopupOpen;
            set { isPaymentAdvicePopupOpen = value; onPropertyChanged("IsPaymentAdvicePopupOpen"); }
        }

        private bool isSortAccountsPopupOpen;
        public bool IsSortAccountsPopupOpen
        {
            get => isSortAccountsPopupOpen;
            set { isSortAccountsPopupOpen = value; onPropertyChanged("IsSortAccountsPopupOpen"); }
        }

        private bool isPrinterDriverPopupOpen;
        public bool IsPrinterDriverPopupOpen
        {
            get => isPrinterDriverPopupOpen;
            set { isPrinterDriverPopupOpen = value; onPropertyChanged("IsPrinterDriverPopupOpen"); }
        }

        private string formatForInvoicePrinting;
        public string FormatForInvoicePrinting
        {
            get => formatForInvoicePrinting;
            set { formatForInvoicePrinting = value; onPropertyChanged("FormatForInvoicePrinting"); }
        }

        // Label for PrintPaymentAdviceFor - Bindable so we can show different labels depending on context
        private string printPaymentAdviceForLabel = "Print Payment Advice For";
        public string PrintPaymentAdviceForLabel
        {
            get => printPaymentAdviceForLabel;
            set { printPaymentAdviceForLabel = value; onPropertyChanged("PrintPaymentAdviceForLabel"); }
        }

        private string printPaymentAdviceFor;
        public string PrintPaymentAdviceFor
        {
            get => printPaymentAdviceFor;
            set { printPaymentAdviceFor = value; onPropertyChanged("PrintPaymentAdviceFor"); }
        }

        private string sortAccounts;
        public string SortAccounts
        {
            get => sortAccounts;
            set { sortAccounts = value; onPropertyChanged("SortAccounts"); }
        }

        /// <summary>
        /// Starts at 1, the smallest value the indexer accepts. Zero or any negative count produces
        /// a validation message.
        /// </summary>
        private int noOfCopies = 1;
        public int NoOfCopies
        {
            get => noOfCopies;
            set { noOfCopies = value; onPropertyChanged("NoOfCopies"); }
        }

        private bool isNoOfCopiesEditable = true;
        public bool IsNoOfCopiesEditable
        {
            get => isNoOfCopiesEditable;
            set { isNoOfCopiesEditable = value; onPropertyChanged("IsNoOfCopiesEditable"); }
        }

        /// <summary>
        /// Validated only while ShowPrintTitleForCopyNo is true, so the default of 0 passes in
        /// every state.
        /// </summary>
        private int printTitleForCopyNo;
        public int PrintTitleForCopyNo
        {
            get => printTitleForCopyNo;
            set { printTitleForCopyNo = value; onPropertyChanged("PrintTitleForCopyNo"); }
        }

        private bool showBarcodeFields;
        public bool ShowBarcodeFields
        {
            get => showBarcodeFields;
            set { showBarcodeFields = value; onPropertyChanged("ShowBarcodeFields"); }
        }

        private bool showBarcodeFormatField;
        public bool ShowBarcodeFormatField
        {
            get => showBarcodeFormatField;
            set { showBarcodeFormatField = value; onPropertyChanged("ShowBarcodeFormatField"); }
        }

        private bool showMasterModeBarcodeLayout = false;
        public bool ShowMasterModeBarcodeLayout
        {
            get => showMasterModeBarcodeLayout;
            set { showMasterModeBarcodeLayout = value; onPropertyChanged("ShowMasterModeBarcodeLayout"); }
        }

        // Legacy barcode UI fields
        private bool showPriceCategoryInLegacy = true;
        public bool ShowPriceCategoryInLegacy
        {
            get => showPriceCategoryInLegacy;
            set { showPriceCategoryInLegacy = value; onPropertyChanged("ShowPriceCategoryInLegacy"); }
        }

        /// <summary>
        /// Held as text rather than a number, so the bound field can carry whatever was typed.
        /// Nothing in this class parses or checks it.
        /// </summary>
        private string noOfLabelsToSkip = "0";
        public string NoOfLabelsToSkip
        {
            get => noOfLabelsToSkip;
            set { noOfLabelsToSkip = value; onPropertyChanged("NoOfLabelsToSkip"); }
        }

        private string priceCategory = "";
        public string PriceCategory
        {
            get => priceCategory;
            set { priceCategory = value; onPropertyChanged("PriceCategory"); }
        }

        private string barcodeFormat = "";
        public string BarcodeFormat
        {
            get => barcodeFormat;
            set { barcodeFormat = value; onPropertyChanged("BarcodeFormat"); }
        }

        private ObservableCollection<string> barcodeFormatList = new ObservableCollection<string>();
        public ObservableCollection<string> BarcodeFormatList
        {
            get => barcodeFormatList;
            // Replacing the whole collection raises BarcodeFormatList, so bindings switch to the
            // new instance. Adding or removing items is reported by the ObservableCollection
            // itself.
            set { barcodeFormatList = value; onPropertyChanged("BarcodeFormatList"); }
        }

        // Item range - backing and helper properties
        private ObservableCollection<string> itemRangeList = new ObservableCollection<string>();
        public ObservableCollection<string> ItemRangeList
        {
            get => itemRangeList;
            set { itemRangeList = value; onPropertyChanged("ItemRangeList"); }
        }

        private string itemRange = "All Items";
        public string ItemRange
        {
            get => itemRange;
            // The three visibility flags below are computed from this text, so each one is raised
            // again whenever the range changes.
            set { itemRange = value; onPropertyChanged("ItemRange"); onPropertyChanged("ShowItemNameField"); onPropertyChanged("ShowGroupField"); onPropertyChanged("ShowConfigureButton"); }
        }

        /// <summary>
        /// Each flag is a case-insensitive exact match on the range text. Because the three compare
        /// against different strings, at most one is true at a time. For the default "All Items"
        /// all three are false, so no extra input shows.
        /// </summary>
        public bool ShowItemNameField => string.Equals(itemRange, "One Item", StringComparison.OrdinalIgnoreCase);
        public bool ShowGroupField => string.Equals(itemRange, "Group of Items", StringComparison.OrdinalIgnoreCase);
        public bool ShowConfigureButton => string.Equals(itemRange, "Selected Items", StringComparison.OrdinalIgnoreCase);

        private string itemName = ""; // used when ItemRange = One Item
        public string ItemName { get => itemName; set { itemName = value; onPropertyChanged("ItemName"); } }

        private string groupName = ""; // used when ItemRange = Group of Items
        public string GroupName { get => groupName; set { groupName = value; onPropertyChanged("GroupName"); } }

        private bool showPriceCategoryInMaster;
        public bool ShowPriceCategoryInMaster
        {
            get => showPriceCategoryInMaster;
            set { showPriceCategoryInMaster = value; onPropertyChanged("ShowPriceCategoryInMaster"); onPropertyChanged("ShowPrinterDriverInPriceColumn"); }
        }

        /// <summary>
        /// Exactly the inverse of ShowPriceCategoryInMaster, whose setter raises this name as well.
        /// </summary>
        public bool ShowPrinterDriverInPriceColumn => !showPriceCategoryInMaster;

        // Configured selection list
        public List<BCItemDetDTO> ConfiguredSelectedItems { get; set; }

        private ICommand configureCommand;
        public ICommand ConfigureCommand
        {
            get => configureCommand;
            set { configureCommand = value; onPropertyChanged("ConfigureCommand"); }
        }

        private string printerDriver;
        public string PrinterDriver
        {
            get => printerDriver;
            // Raises the two computed driver properties for the same reason as the ShowDrivers
            // setter.
            set { printerDriver = value; onPropertyChanged("PrinterDriver"); onPropertyChanged("IsPrinterDriverSelected"); onPropertyChanged("ShowPrinterDriverWarning"); }
        }

        /// <summary>
        /// These two values are always complements of each other. Example: with ShowDrivers true
        /// and PrinterDriver "  ", IsPrinterDriverSelected is false and the warning shows. With
        /// ShowDrivers false, the driver counts as selected and no warning shows, whatever the
        /// driver text.
        /// </summary>
        public bool IsPrinterDriverSelected => !ShowDrivers || !string.IsNullOrWhiteSpace(PrinterDriver);
        public bool ShowPrinterDriverWarning => ShowDrivers && string.IsNullOrWhiteSpace(PrinterDriver);

        /// <summary>
        /// These four lists are plain auto-properties without change notification. Callers should
        /// fill the instances the constructor creates, because assigning a new collection after
        /// binding would not reach the view.
        /// </summary>
        public ObservableCollection<string> FormatForInvoicePrintingList { get; set; }
        public ObservableCollection<string> PrintPaymentAdviceForList { get; set; }
        public ObservableCollection<string> SortAccountsList { get; set; }
        public ObservableCollection<string> PrinterDriverList { get; set; }
        private bool _showPrintButton = true;
        public bool ShowPrintButton { get => _showPrintButton; set { _showPrintButton = value; onPropertyChanged("ShowPrintButton"); } }

        private bool _showPreviewButton = true;
        public bool ShowPreviewButton { get => _showPreviewButton; set { _showPreviewButton = value; onPropertyChanged("ShowPreviewButton"); } }

        private bool _showExportButton = true;
        /// <summary>
        /// The getter also needs FeatureGate.IsEnabled to return true for its key, so setting true
        /// alone does not show the button. A change in the gate's answer raises nothing, so
        /// bindings re-read this only when the setter raises ShowExportButton.
        /// </summary>
        public bool ShowExportButton { get => _showExportButton && FeatureGate.IsEnabled("BMG_EXPORT_REPORTS_EXCEL_PDF"); set { _showExportButton = value; onPropertyChanged("ShowExportButton"); } }

        private bool _showEmailButton = true;
        /// <summary>
        /// Email and SMS check the same gate key, so both buttons follow one gate answer while
        /// keeping separate flags of their own.
        /// </summary>
        public bool ShowEmailButton { get => _showEmailButton && FeatureGate.IsEnabled("BMG_EMAIL_SMS_WHATSAPP_BUSY"); set { _showEmailButton = value; onPropertyChanged("ShowEmailButton"); } }

        private bool _showSMSButton = true;
        public bool ShowSMSButton { get => _showSMSButton && FeatureGate.IsEnabled("BMG_EMAIL_SMS_WHATSAPP_BUSY"); set { _showSMSButton = value; onPropertyChanged("ShowSMSButton"); } }

        private ICommand printCommand;
        /// <summary>
        /// Commands carry no logic here; the owner assigns them. The notification lets bindings
        /// created before the assignment pick up the command afterwards.
        /// </summary>
        public ICommand PrintCommand { get => printCommand; set { printCommand = value; onPropertyChanged("PrintCommand"); } }

        private ICommand previewCommand;
        public ICommand PreviewCommand { get => previewCommand; set { previewCommand = value; onPropertyChanged("PreviewCommand"); } }

        private ICommand exportCommand;
        public ICommand ExportCommand { get => exportCommand; set { exportCommand = value; onPropertyChanged("ExportCommand"); } }

        private ICommand emailCommand;
        public ICommand EmailCommand { get => emailCommand; set { emailCommand = value; onPropertyChanged("EmailCommand"); } }

        private ICommand smsCommand;
        public ICommand SMSCommand { get => smsCommand; set { smsCommand = value; onPropertyChanged("SMSCommand"); } }

        public string Error
        {
            get
            {
                // Returns null, so no object-level error is ever reported; every message comes
                // from the per-property indexer below.
                return null;
            }
        }

        public string this[string columnName]
        {
            get
            {
                // Null means valid. Only NoOfCopies and PrintTitleForCopyNo are checked, and every
                // other property name returns null.
                string result = null;
                if (columnName == "NoOfCopies")
                {
                    // Example: 0 or -2 yields the message, 1 yields null. The check ignores
                    // IsNoOfCopiesEditable, so a read-only copies field can still show an error.
                    if (NoOfCopies < 1)
                        result = "No of copies should be greater than 0";
                }
                else if (columnName == "PrintTitleForCopyNo")
                {
                    // The rule applies only while the field is shown: -1 with
                    // ShowPrintTitleForCopyNo true gives the message, while -1 with the flag
                    // false, or 0 in any state, gives null.
                    if (ShowPrintTitleForCopyNo && PrintTitleForCopyNo < 0)
                    {
                        result = "Print Title for Copy No. must be a number";
                    }
                }

                return result;
            }
        }

        public PrintingSectionViewModel()
        {
            // The lists are created empty so they are non-null from construction. Filling them is
            // left to the owner, and that should happen in place as noted on the properties.
            FormatForInvoicePrintingList = new ObservableCollection<string>();
            PrintPaymentAdviceForList = new ObservableCollection<string>();
            SortAccountsList = new ObservableCollection<string>();
            PrinterDriverList = new ObservableCollection<string>();
        }
    }
}
