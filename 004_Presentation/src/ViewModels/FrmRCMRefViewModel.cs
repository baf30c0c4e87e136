/*
 * Holds a reverse-charge (RCM) detail grid as a list of row DTOs that is kept at seven or more
 * rows, works out each row's tax split and amounts, checks rows with popup warnings and questions,
 * and creates invoice numbers for rows that lack one. Data comes in through SetData or the data
 * constructor, is edited in GridItems, and leaves through GetData, which drops empty rows. In
 * popup mode OK checks every row and raises SaveRequested with that data, and Back raises
 * CloseRequested; otherwise Back navigates back or closes the window. UpdateTotals sums cell text
 * that the caller reads from its own grid.
 */
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Carries grid rows and voucher context into SetData and out of GetData and SaveRequested;
    /// GridItems starts as an empty list rather than null.
    /// </summary>
    public class RCMRefData
    {
        public string InfoText { get; set; }
        public string FooterNote { get; set; }

        public List<ItemGstDetDTO> GridItems { get; set; } = new List<ItemGstDetDTO>();

        public bool ApplyIGST { get; set; }
        public DateTime? VchDate { get; set; }
        public long VchCode { get; set; }
    }
    public class FrmRCMRefViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Chosen once in the constructor: it decides whether Back raises CloseRequested or
        /// navigates, and whether OK raises SaveRequested or only shows a message.
        /// </summary>
        private readonly bool isPopupMode;
        /// <summary>
        /// Starts true, is cleared when the constructor finishes, and SetData sets it again while
        /// loading; SetData clears it in a finally block, so it is reset even when loading throws.
        /// </summary>
        private bool _isInitializing = true;

        /// <summary>
        /// These three voucher values are set only by SetData, with no change notification.
        /// _applyIGST picks the tax split for rows with no amounts yet, _vchDate sets the date part
        /// of generated invoice numbers, and _vchCode is passed with each number to the repository
        /// duplicate check.
        /// </summary>
        private bool _applyIGST;
        private DateTime? _vchDate;
        private long _vchCode;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only by okExecute in popup mode, after every row has passed checking, with the
        /// result of GetData as its payload.
        /// </summary>
        public event EventHandler<RCMRefData> SaveRequested;
        public event EventHandler CloseRequested;
        /// <summary>
        /// Raised after generateRCMInvoiceExecute has filled in the numbers, including when it is
        /// called from inside ValidateRow.
        /// </summary>
        public event EventHandler InvoiceNumbersGenerated;

        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses object.Equals, so two nulls or two equal boxed values count as no change; it then
        /// returns false and raises nothing.
        /// </summary>
        protected bool Set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            if (object.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(name);
            return true;
        }

        public System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// SetData falls back to this same text when the incoming InfoText is null.
        /// </summary>
        private string _infoText = "This data will be reflected in GSTR-2 as Reverse Charge Liability.";
        public string InfoText
        {
            get => _infoText;
            set
            {
                if (_infoText != value)
                {
                    _infoText = value;
                    onPropertyChanged(nameof(InfoText));
                }
            }
        }

        private string _footerNote = "(For transactions with RCM nature as 'Compulsory (Reg. Dealer)', invoice number will not be generated as the same will be provided by supplier)";
        public string FooterNote
        {
            get => _footerNote;
            set
            {
                if (_footerNote != value)
                {
                    _footerNote = value;
                    onPropertyChanged(nameof(FooterNote));
                }
            }
        }

        /// <summary>
        /// The five totals are kept as ready-formatted strings and start at "0.00"; UpdateTotals
        /// replaces all of them together.
        /// </summary>
        private string _totalTaxableAmt = "0.00";
        public string TotalTaxableAmt
        {
            get => _totalTaxableAmt;
            set
            {
                if (_totalTaxableAmt != value)
                {
                    _totalTaxableAmt = value;
                    onPropertyChanged(nameof(TotalTaxableAmt));
                }
            }
        }

        private string _totalIGSTAmt = "0.00";
        public string TotalIGSTAmt
        {
            get => _totalIGSTAmt;
            set
            {
                if (_totalIGSTAmt != value)
                {
                    _totalIGSTAmt = value;
                    onPropertyChanged(nameof(TotalIGSTAmt));
                }
            }
        }

        private string _totalCGSTAmt = "0.00";
        public string TotalCGSTAmt
        {
            get => _totalCGSTAmt;
            set
            {
                if (_totalCGSTAmt != value)
                {
                    _totalCGSTAmt = value;
                    onPropertyChanged(nameof(TotalCGSTAmt));
                }
            }
        }

        private string _totalSGSTAmt = "0.00";
        public string TotalSGSTAmt
        {
            get => _totalSGSTAmt;
            set
            {
                if (_totalSGSTAmt != value)
                {
                    _totalSGSTAmt = value;
                    onPropertyChanged(nameof(TotalSGSTAmt));
                }
            }
        }

        private string _totalCessAmt = "0.00";
        public string TotalCessAmt
        {
            get => _totalCessAmt;
            set
            {
                if (_totalCessAmt != value)
                {
                    _totalCessAmt = value;
                    onPropertyChanged(nameof(TotalCessAmt));
                }
            }
        }

        /// <summary>
        /// Sums the grid's displayed cell text, not the DTO amounts, for each of the first rowCount
        /// rows. The column indexes tell the callback which cell to read, and a negative colCess
        /// leaves the cess total at zero.
        /// </summary>
        public void UpdateTotals(Func<int, int, string> getGridText, int rowCount, 
            int colTaxable, int colIGST, int colCGST, int colSGST, int colCess)
        {
            decimal totalTaxable = 0;
            decimal totalIGST = 0;
            decimal totalCGST = 0;
            decimal totalSGST = 0;
            decimal totalCess = 0;

            for (int i = 0; i < rowCount; i++)
            {
                // Guards against a caller row count that is larger than the collection, which
                // would otherwise index past its end.
                if (i >= GridItems.Count) break;
                var item = GridItems[i];

                // Skips the same rows that getCollectionFromGrid and ValidateAllRows treat as
                // empty: no RCM nature and zero taxable value.
                if (item.RCMNature == 0 && item.TaxableAmt == 0) continue;

                // A failed parse leaves the value at 0, so blank or non-numeric cells add nothing.
                // Parsing uses the current culture, so under en-US the cells "1,000.50" and "200"
                // total 1200.50.
                decimal.TryParse(getGridText(i, colTaxable), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out decimal taxable);
                totalTaxable += taxable;

                decimal.TryParse(getGridText(i, colIGST), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out decimal igst);
                totalIGST += igst;

                decimal.TryParse(getGridText(i, colCGST), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out decimal cgst);
                totalCGST += cgst;

                decimal.TryParse(getGridText(i, colSGST), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out decimal sgst);
                totalSGST += sgst;

                if (colCess >= 0)
                {
                    decimal.TryParse(getGridText(i, colCess), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CurrentCulture, out decimal cess);
                    totalCess += cess;
                }
            }

            // N2 gives two decimals with the culture's group separator, so 1200.5 becomes
            // "1,200.50" under en-US.
            TotalTaxableAmt = totalTaxable.ToString("N2");
            TotalIGSTAmt = totalIGST.ToString("N2");
            TotalCGSTAmt = totalCGST.ToString("N2");
            TotalSGSTAmt = totalSGST.ToString("N2");
            TotalCessAmt = totalCess.ToString("N2");
        }

        /// <summary>
        /// The live row collection that the grid binds to; ValidateRow, the tax helpers and invoice
        /// generation all read or change these same DTO objects.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<Controller.DTOs.ItemGstDetDTO> GridItems { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<string> RCMNatureList { get; private set; }

        public System.Collections.ObjectModel.ObservableCollection<string> ITCEligibilityList { get; private set; }

        public ICommand GenerateRCMInvoiceCommand { get; set; }
        public ICommand OkCommand { get; set; }


        private readonly IInvoiceRepository _invoiceRepository;
        private readonly IMasterServiceRepository _masterRepository;

        public FrmRCMRefViewModel() : this(false)
        {
        }

        /// <summary>
        /// isPopupMode must be set before initializeTopMenu, whose Back command reads it. The
        /// repositories are resolved before any list or row is built, and the grid starts with
        /// seven blank rows.
        /// </summary>
        public FrmRCMRefViewModel(bool isPopup)
        {
            isPopupMode = isPopup;
            _invoiceRepository = ServiceRegistry.Resolve<IInvoiceRepository>();
            _masterRepository = ServiceRegistry.Resolve<IMasterServiceRepository>();

            initializeLists();
            initializeGridData();
            initializeTopMenu();
            initializeCommands();
            _isInitializing = false;
        }

        /// <summary>
        /// Runs the main constructor first, so the grid and commands exist before SetData clears
        /// and reloads the rows; this overload defaults to popup mode.
        /// </summary>
        public FrmRCMRefViewModel(RCMRefData data, bool isPopup = true) : this(isPopup)
        {
            if (data != null)
            {
                SetData(data);
            }
        }

        /// <summary>
        /// Ignores null input. The voucher fields are written directly with no notifications, and
        /// the incoming rows are added by reference, so later grid edits change the caller's DTO
        /// objects.
        /// </summary>
        public void SetData(RCMRefData data)
        {
            if (data == null) return;
            _isInitializing = true;
            try
            {
                InfoText = data.InfoText ?? "This data will be reflected in GSTR-2 as Reverse Charge Liability.";
                FooterNote = data.FooterNote ?? "(For transactions with RCM nature as 'Compulsory (Reg. Dealer)', invoice number will not be generated as the same will be provided by supplier)";
                _applyIGST = data.ApplyIGST;
                _vchDate = data.VchDate;
                _vchCode = data.VchCode;
                loadGridFromCollection(data.GridItems);
            }
            finally
            {
                _isInitializing = false;
            }
        }

        /// <summary>
        /// Builds a new list but keeps the same row objects, leaving out rows with no RCM nature
        /// and a zero taxable value.
        /// </summary>
        public RCMRefData GetData()
        {
            return new RCMRefData
            {
                InfoText = this.InfoText,
                FooterNote = this.FooterNote,
                GridItems = getCollectionFromGrid(),
                ApplyIGST = _applyIGST,
                VchDate = _vchDate,
                VchCode = _vchCode
            };
        }

        /// <summary>
        /// The ITC dropdown lists the codes in the order 0, 2, 3, 1, 4, 5, so an item's position in
        /// the list does not equal its code; convert with ITCStringToType and ITCTypeToString.
        /// </summary>
        private void initializeLists()
        {
            // Initialize RCM Nature dropdown list
            RCMNatureList = new ObservableCollection<string>(CommonFnc.getReverseChargeStringCol());

            // Initialize ITC Eligibility dropdown list
            ITCEligibilityList = new ObservableCollection<string>
            {
                CommonFnc.itcType2StringForHeader(0),
                CommonFnc.itcType2StringForHeader(2),
                CommonFnc.itcType2StringForHeader(3),
                CommonFnc.itcType2StringForHeader(1),
                CommonFnc.itcType2StringForHeader(4),
                CommonFnc.itcType2StringForHeader(5)
            };
        }

        /// <summary>
        /// Seven blank rows is the minimum that loadGridFromCollection, RemoveRow and ClearGrid
        /// also keep.
        /// </summary>
        private void initializeGridData()
        {
            GridItems = new ObservableCollection<ItemGstDetDTO>();
            for (int i = 0; i < 7; i++)
            {
                GridItems.Add(new ItemGstDetDTO());
            }
        }

        private void initializeTopMenu()
        {
            TopMenu = new System.Collections.ObjectModel.ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Reverse Charge Liability",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(backCmdExecute)
                }
            };
        }

        private void initializeCommands()
        {
            GenerateRCMInvoiceCommand = new Commands.RelayCommand(generateRCMInvoiceExecute);
            OkCommand = new Commands.RelayCommand(okExecute);
        }

        /// <summary>
        /// Replaces the contents in place rather than assigning a new collection, so existing
        /// bindings stay attached. For example, 3 incoming rows become those 3 plus 4 blank rows,
        /// while 10 incoming rows stay at 10.
        /// </summary>
        private void loadGridFromCollection(List<ItemGstDetDTO> items)
        {
            GridItems.Clear();
            
            if (items == null || items.Count == 0)
            {
                // Initialize default 7 rows
                for (int i = 0; i < 7; i++)
                {
                    GridItems.Add(new ItemGstDetDTO());
                }
                return;
            }

            foreach (var item in items)
            {
                GridItems.Add(item);
            }

            // Ensure at least 7 rows
            while (GridItems.Count < 7)
            {
                GridItems.Add(new ItemGstDetDTO());
            }
        }

        /// <summary>
        /// A row with only a party name filled in, but nature 0 and taxable 0, is dropped here even
        /// though invoice generation treats it as a valid row.
        /// </summary>
        private List<ItemGstDetDTO> getCollectionFromGrid()
        {
            var items = new List<ItemGstDetDTO>();
            
            foreach (var item in GridItems)
            {
                // Only include rows with RCM data
                if (item.RCMNature != 0 || item.TaxableAmt != 0)
                {
                    items.Add(item);
                }
            }
            
            return items;
        }

        /// <summary>
        /// Validates a RCM detail row.
        /// </summary>
        public bool ValidateRow(ItemGstDetDTO item, int rowIndex)
        {
            // rowNo is the 1-based number used in every message. The checks run in a fixed order
            // and the first failure returns false, so the user sees one problem at a time.
            if (item == null) return true;

            int rowNo = rowIndex + 1;

            // Check if both RCM Nature and Taxable Value are entered together
            if (item.RCMNature > 0)
            {
                if (string.IsNullOrWhiteSpace(item.PartyName))
                {
                    PopupService.Instance.ShowWarning("Validation Error", $"Row {rowNo}: Party Name is required when RCM Nature is specified.");
                    return false;
                }
                if (string.IsNullOrWhiteSpace(item.AccName))
                {
                    PopupService.Instance.ShowWarning("Validation Error", $"Row {rowNo}: Account Name is required when RCM Nature is specified.");
                    return false;
                }
                if (item.TaxableAmt <= 0)
                {
                    PopupService.Instance.ShowWarning("Validation Error", $"Row {rowNo}: Taxable Value must be greater than zero.");
                    return false;
                }
                // A missing rate is accepted only when ZeroTaxType is nonzero.
                if (item.TaxPercent <= 0 && item.ZeroTaxType == 0)
                {
                    PopupService.Instance.ShowWarning("Validation Error", $"Row {rowNo}: Tax Rate must be specified.");
                    return false;
                }
            }
            else if (item.TaxableAmt > 0)
            {
                PopupService.Instance.ShowWarning("Validation Error", $"Row {rowNo}: RCM Nature is required when Taxable Value is specified.");
                return false;
            }

            // Check for valid party GSTIN
            if (!validRCMNatureNPartyExists(item.RCMNature, item.RCMPartyName ?? item.PartyName))
            {
                // Only nature 101 can fail the GSTIN check; when AskYesNo returns false the row
                // fails, and otherwise checking goes on.
                if (!PopupService.Instance.AskYesNo($"GSTIN has not been specified in Party Master at Row No. - {rowNo}. Do you want to continue?", "Can't proceed with blank GSTIN!"))
                    return false;
            }

            // Check for duplicate invoice numbers across different parties
            if (!string.IsNullOrWhiteSpace(item.OrgVchNo))
            {
                // Compares trimmed numbers without regard to case against every other row with a
                // nonzero nature; the same number is allowed for rows of the same party, matching
                // how generation gives one number to each party and nature. For example, checking
                // row 1 against row 3 with the same number but different parties reports "Row
                // No.(3 , 1)".
                for (int i = 0; i < GridItems.Count; i++)
                {
                    if (i != rowIndex)
                    {
                        var otherItem = GridItems[i];
                        if (otherItem != null && otherItem.RCMNature != 0)
                        {
                            if (string.Equals(item.OrgVchNo?.Trim(), otherItem.OrgVchNo?.Trim(), StringComparison.OrdinalIgnoreCase))
                            {
                                if (!string.Equals(item.RCMPartyName ?? item.PartyName, otherItem.RCMPartyName ?? otherItem.PartyName, StringComparison.OrdinalIgnoreCase))
                                {
                                    PopupService.Instance.ShowWarning("Validation Error", $"Duplicate Invoice No.({item.OrgVchNo}) for different parties at Row No.({i + 1} , {rowNo})");
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // Check Invoice Number
            if (string.IsNullOrWhiteSpace(item.OrgVchNo) && item.RCMNature > 0)
            {
                // A blank number always fails the row, even after automatic generation fills it
                // in, so the user has to press OK again for the new numbers to be checked.
                if (item.RCMNature == 101)
                {
                    PopupService.Instance.ShowWarning("Validation Error", $"Invoice No. at Row No.({rowNo}) with nature 'Compulsory (Reg. Dealer)' cannot be blank.");
                    return false;
                }
                else
                {
                    if (PopupService.Instance.AskYesNo($"You have not assigned Invoice No. at Row No.( {rowNo} ). Would you like to assign Invoice No. automatically ?", "Can't Proceed with Blank Invoice No."))
                    {
                        generateRCMInvoiceExecute(null);
                    }
                    return false;
                }
            }
            else if (item.RCMNature != 101 && !string.IsNullOrWhiteSpace(item.OrgVchNo) && _invoiceRepository != null && _invoiceRepository.checkForDuplicateRCMInvoiceNo(item.OrgVchNo, _vchCode))
            {
                // Clears this row's number first so that generation gives it a fresh one; the row
                // still fails so the new number is checked on the next pass.
                if (PopupService.Instance.AskYesNo($"Invoice No. at Row No.({rowNo}) already exist. Would you like to Regenerate Invoice No. ?", "Can't Proceed with Duplicate Invoice No."))
                {
                    item.OrgVchNo = null;
                    generateRCMInvoiceExecute(null);
                }
                return false;
            }

            // Invoice Number length & symbols check
            if (!string.IsNullOrWhiteSpace(item.OrgVchNo))
            {
                // The length limit and the symbol rule are only warnings: answering no to either
                // one fails the row.
                if (item.OrgVchNo.Trim().Length > 16)
                {
                    if(!PopupService.Instance.AskYesNo($"Voucher Number should not be greater than 16 Characters. Do you want to continue ?", "Invalid Voucher No."))
                        return false;
                }
                if (!CommonFnc.CheckForSymBolsInVchNoForGST(item.OrgVchNo))
                {
                    if(!PopupService.Instance.AskYesNo("Only '/' or  '-' symbols can be used in Voucher No. Do you want to continue ?", "Invalid Voucher No.")) return false;
                }
            }

            // Unit Name validation
            if (!string.IsNullOrWhiteSpace(item.HSNCode) && string.IsNullOrWhiteSpace(item.UnitName))
            {
                 PopupService.Instance.ShowWarning("Validation Error", $"Invalid Unit Name in Row - {rowNo}");
                 return false;
            }

            return true;
        }

        /// <summary>
        /// Only nature 101 is checked: it fails for a blank party name, for a name with no account
        /// code, or for a party whose GSTIN from the repository is blank. With no repository the
        /// GSTIN step is skipped, and every other nature passes.
        /// </summary>
        private bool validRCMNatureNPartyExists(int rcmNature, string partyName)
        {
            if (rcmNature == 101)
            {
                if (string.IsNullOrWhiteSpace(partyName))
                {
                    return false;
                }
                long partyCode = MasterHelper.MasterName2CodeIfExist(partyName, MasterConstants.ACC_MAST);
                if (partyCode == 0)
                {
                    return false;
                }
                if (_masterRepository != null && string.IsNullOrWhiteSpace(_masterRepository.getGSTINForPartyCode(partyCode)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Validates all rows in the grid.
        /// </summary>
        public bool ValidateAllRows()
        {
            // Stops at the first row that fails, so later rows are not checked and show no
            // messages; null and empty rows are skipped.
            for (int i = 0; i < GridItems.Count; i++)
            {
                var item = GridItems[i];
                if (item != null)
                {
                    if (item.RCMNature == 0 && item.TaxableAmt == 0) continue;
                    if (!ValidateRow(item, i)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Calculates tax amounts for an RCM detail row based on its tax percentages and zero-tax type.
        /// </summary>
        public void UpdateTaxAmounts(ItemGstDetDTO item, decimal gridTotalRate = -1)
        {
            // A gridTotalRate of 0 or more overrides the stored rate; the default -1 means the
            // rate is TaxPercent plus TaxPercent1.
            if (item == null) return;

            decimal taxable = (decimal)item.TaxableAmt;
            decimal totalRate = gridTotalRate >= 0 ? gridTotalRate : (decimal)(item.TaxPercent + item.TaxPercent1);
            decimal schgPerc = (decimal)item.SchgPercent;

            // A ZeroTaxType of 0 is worked out again from the amounts: a first amount alone means
            // single tax (1), a second amount keeps the split (0), and with no amounts _applyIGST
            // decides. Any nonzero type takes the single-rate branch below.
            if (item.ZeroTaxType == 0)
            {
                if (item.TaxAmt != 0 && item.TaxAmt1 == 0)
                {
                    item.ZeroTaxType = 1;
                }
                else if (item.TaxAmt1 != 0)
                {
                    item.ZeroTaxType = 0; // CGST+SGST
                }
                else
                {
                    item.ZeroTaxType = _applyIGST ? (short)1 : (short)0;
                }
            }

            // At 1000 taxable and an 18 rate, type 0 gives 9 and 9 percent with 90.00 each, while
            // a nonzero type gives 18 percent and 180.00. Math.Round on decimal rounds halves to
            // even, so 0.125 becomes 0.12.
            if (item.ZeroTaxType == 0)
            {
                item.TaxPercent = (double)(totalRate / 2);
                item.TaxPercent1 = (double)(totalRate / 2);
                item.TaxAmt = (double)Math.Round(taxable * (decimal)item.TaxPercent / 100, 2);
                item.TaxAmt1 = (double)Math.Round(taxable * (decimal)item.TaxPercent1 / 100, 2);
            }
            else
            {
                item.TaxPercent = (double)totalRate;
                item.TaxPercent1 = 0;
                item.TaxAmt = (double)Math.Round(taxable * (decimal)item.TaxPercent / 100, 2);
                item.TaxAmt1 = 0;
            }

            // Surcharge is a percentage of the taxable value, not of the tax, so 1 percent on 1000
            // is 10.00.
            if (schgPerc > 0)
            {
                item.SchgAmt = (double)Math.Round(taxable * schgPerc / 100, 2);
            }
            else
            {
                item.SchgAmt = 0;
            }

            // The collection object itself does not change, so this notification only prompts
            // bindings to read GridItems again.
            onPropertyChanged(nameof(GridItems));
        }

        /// <summary>
        /// Calculates taxable base from a total amount and then recalculates tax amounts.
        /// </summary>
        public void UpdateTaxableFromTotal(ItemGstDetDTO item, decimal totalAmt)
        {
            // The combined rate is read before UpdateTaxAmounts runs, and UpdateTaxAmounts then
            // splits it again using the row's stored percentages, since no grid rate is passed.
            if (item == null) return;

            // Uses the combined rate TaxPercent + TaxPercent1, followed by UpdateTaxAmounts with
            // the stored rates.
            decimal taxPerc = (decimal)(item.TaxPercent + item.TaxPercent1);
            decimal schgPerc = (decimal)item.SchgPercent;

            item.TaxableAmt = (double)CommonFnc.calculateTaxableFromTotal(totalAmt, taxPerc, schgPerc);
            UpdateTaxAmounts(item);
        }

        #region Command Handlers

        /// <summary>
        /// In popup mode the owner closes the form through CloseRequested. Otherwise the command
        /// parameter has to be a DependencyObject; anything else does nothing. It goes back when a
        /// navigation service can go back, and closes the hosting window otherwise.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }

            if (obj is DependencyObject dependencyObject)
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
        /// Picks rows that have a nature, an amount or a party name, but leaves out nature 101,
        /// whose numbers come from the supplier. Rows that already have a number keep it, and their
        /// numbers block reuse through the grid check.
        /// </summary>
        private void generateRCMInvoiceExecute(object obj)
        {
            try
            {
                var validItems = GridItems.Where(x => (x.RCMNature > 0 || x.TaxableAmt > 0 || !string.IsNullOrEmpty(x.RCMPartyName) || !string.IsNullOrEmpty(x.PartyName)) && x.RCMNature != 101).ToList();
                if (validItems.Count == 0)
                {
                    PopupService.Instance.ShowInfo("Info", "No valid RCM entries found to generate invoice numbers.");
                    return;
                }

                DateTime voucherDate = _vchDate ?? DateTime.Now;
                string dayPrefix = voucherDate.Day.ToString("00");
                // MMM uses the current culture, so a voucher dated 5 January gives "RCM/05-Jan/01"
                // under English; D2 only pads, so counter 100 gives "/100".
                string monthPrefix = voucherDate.ToString("MMM");
                // The counter restarts at 1 on each run and skips numbers already used in the grid
                // or the database; rows that already have a number are left alone.
                int counter = 1;

                var dict = new Dictionary<string, string>();

                foreach (var item in validItems)
                {
                    if (string.IsNullOrWhiteSpace(item.OrgVchNo))
                    {
                        // Rows with the same party and nature share one number, for example two
                        // rows for the same party with nature 102 both get the first number made
                        // for that pair. If both names are null the key starts with an empty
                        // string.
                        string key = (item.RCMPartyName ?? item.PartyName ?? "") + ";" + item.RCMNature.ToString();
                        if (dict.ContainsKey(key))
                        {
                            item.OrgVchNo = dict[key];
                            item.OrgVchDate = voucherDate;
                        }
                        else
                        {
                            string invNo = $"RCM/{dayPrefix}-{monthPrefix}/{counter:D2}";
                            while (GridItems.Any(x => string.Equals(x.OrgVchNo?.Trim(), invNo, StringComparison.OrdinalIgnoreCase))
                                || (_invoiceRepository != null && _invoiceRepository.checkForDuplicateRCMInvoiceNo(invNo, _vchCode)))
                            {
                                counter++;
                                invNo = $"RCM/{dayPrefix}-{monthPrefix}/{counter:D2}";
                            }
                            item.OrgVchNo = invNo;
                            item.OrgVchDate = voucherDate;
                            dict[key] = invNo;
                            counter++;
                        }
                    }
                }

                onPropertyChanged(nameof(GridItems));
                InvoiceNumbersGenerated?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                // Any exception during generation, including one from the repository check, ends
                // up as an error popup; numbers already given to earlier rows are kept.
                PopupService.Instance.ShowError("Error", "Error generating invoice numbers: " + ex.Message);
            }
        }

        /// <summary>
        /// Nothing is saved or raised unless every non-empty row passes ValidateAllRows. Outside
        /// popup mode the method only shows a success message and raises no event.
        /// </summary>
        private void okExecute(object obj)
        {
            if (!ValidateAllRows())
            {
                return;
            }

            // Signal save for integration logic to pickup
            if (isPopupMode)
            {
                SaveRequested?.Invoke(this, GetData());
                return;
            }

            PopupService.Instance.ShowSuccess("Info", "Data saved successfully.");
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Appends one blank row; there is no upper limit.
        /// </summary>
        public void AddRow()
        {
            GridItems.Add(new ItemGstDetDTO());
        }

        /// <summary>
        /// An out-of-range index is ignored; after a removal the grid is padded back up to seven
        /// rows.
        /// </summary>
        public void RemoveRow(int index)
        {
            if (index >= 0 && index < GridItems.Count)
            {
                GridItems.RemoveAt(index);
                // Ensure at least 7 rows
                while (GridItems.Count < 7)
                {
                    GridItems.Add(new ItemGstDetDTO());
                }
            }
        }

        /// <summary>
        /// Drops every row reference, including rows that SetData loaded from the caller, and then
        /// puts back seven blank rows.
        /// </summary>
        public void ClearGrid()
        {
            GridItems.Clear();
            for (int i = 0; i < 7; i++)
            {
                GridItems.Add(new ItemGstDetDTO());
            }
        }

        /// <summary>
        /// Get party code by name
        /// </summary>
        public long GetPartyCode(string partyName)
        {
            // Blank names return 0 without a lookup. The name is trimmed and looked up in the
            // account master through a newly resolved repository, and any exception is swallowed
            // and returns 0.
            if (string.IsNullOrWhiteSpace(partyName))
                return 0;
            
            try
            {
                var masterRepo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterRepo != null)
                {
                    return masterRepo.getMasterCode(partyName.Trim(), MasterConstants.ACC_MAST);
                }
            }
            catch { }
            
            return 0;
        }

        /// <summary>
        /// Get account code by name
        /// </summary>
        public long GetAccountCode(string accName)
        {
            // Uses the same account-master lookup as GetPartyCode, so a party name and an account
            // name that match give the same code.
            if (string.IsNullOrWhiteSpace(accName))
                return 0;
            
            try
            {
                var masterRepo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterRepo != null)
                {
                    return masterRepo.getMasterCode(accName.Trim(), MasterConstants.ACC_MAST);
                }
            }
            catch { }
            
            return 0;
        }

        /// <summary>
        /// Get Unit Code by Unit Name
        /// </summary>
        public long GetUnitCode(string unitName)
        {
            // Same pattern as the two lookups above, but searching the unit master; a blank name,
            // a missing repository or an exception all return 0.
            if (string.IsNullOrWhiteSpace(unitName))
                return 0;

            try
            {
                var masterRepo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                if (masterRepo != null)
                {
                    // MasterType 8 = Unit
                    return masterRepo.getMasterCode(unitName.Trim(), MasterConstants.UNIT_MAST);
                }
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// Convert RCM Nature string to int
        /// </summary>
        public int RCMNatureStringToType(string rcmNature)
        {
            return CommonFnc.reverseChargeString2Type(rcmNature);
        }

        /// <summary>
        /// Convert RCM Nature int to string
        /// </summary>
        public string RCMNatureTypeToString(int rcmNature)
        {
            // Passes false as the second argument to the shared converter and returns its result
            // unchanged.
            return CommonFnc.reverseChargeType2String(rcmNature, false);
        }

        /// <summary>
        /// Convert ITC string to int
        /// </summary>
        public int ITCStringToType(string itcEligibility)
        {
            return CommonFnc.itcString2TypeForHeader(itcEligibility);
        }

        /// <summary>
        /// Convert ITC int to string
        /// </summary>
        public string ITCTypeToString(int itcEligibility)
        {
            // Uses the same converter that filled ITCEligibilityList, so the strings it returns
            // match the dropdown entries.
            return CommonFnc.itcType2StringForHeader(itcEligibility);
        }

        #endregion

    }
}
