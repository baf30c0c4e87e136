/*
 * Drives a dialog that generates a run of item serial numbers from a starting value. The
 * code-behind calls SetData with the current serial detail, the row number, the previous row's
 * serial and the item input; this fills the info labels, the count and the price fields. After
 * RequestClose fires, the caller checks EntryDone and reads GetData. The pick and generate
 * commands fetch the last known serial (on row 1 from the input list or the repository, otherwise
 * from the previous row), and generate also increments its trailing digits. OK validates the text
 * fields before setting EntryDone, while Quit and Back clear it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Controller.Interfaces;
using Controller.DTOs;
using Controller.Registry;
using Controller.Helpers;
using Controller.Constants;
using Presentation.Helpers;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class ItemSNAutoGenViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Internal State

        /// <summary>
        /// The row being filled. Row 1 looks up the item's last stored serial, later rows use
        /// _lastRowSerialData, and the row number also reduces the default count.
        /// </summary>
        private int _currentRow;
        private ItemSerialNoDetail _currentSerialData;
        private ItemSerialNoDetail _lastRowSerialData;
        private ItemSerialNoInput _inputData;
        /// <summary>
        /// Copied from the input in SetData. Together with MaintainItemSNAltUnitAlso it decides
        /// whether the alt quantity is shown and filled.
        /// </summary>
        private bool _altCurUnitReq;
        private double _conFactor;

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by OK (after validation), Quit and Back. The listener closes the window and reads
        /// EntryDone to tell a confirmation from a cancellation.
        /// </summary>
        public event EventHandler RequestClose;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region Properties

        private bool _entryDone;
        /// <summary>
        /// The private setter means only OK sets this to true; SetData, Quit and Back reset it to
        /// false.
        /// </summary>
        public bool EntryDone
        {
            get { return _entryDone; }
            private set { _entryDone = value; onPropertyChanged(); }
        }

        public bool IsPopupMode { get; set; }

        // Observable Collection Property
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand OkCommand { get; set; }
        public ICommand QuitCommand { get; set; }
        public ICommand PickLastSerialNoCommand { get; set; }
        public ICommand GenNextSerialNoCommand { get; set; }

        private string _itemInfo;
        public string ItemInfo
        {
            get { return _itemInfo; }
            set { _itemInfo = value; onPropertyChanged(); }
        }

        private string _mainQtyInfo;
        public string MainQtyInfo
        {
            get { return _mainQtyInfo; }
            set { _mainQtyInfo = value; onPropertyChanged(); }
        }

        private string _startingSerialNo;
        public string StartingSerialNo
        {
            get { return _startingSerialNo; }
            set { _startingSerialNo = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Kept as text like the price fields below, so the text boxes bind directly. validateForm
        /// and GetData do the parsing.
        /// </summary>
        private string _noOfSerialNumbers;
        public string NoOfSerialNumbers
        {
            get { return _noOfSerialNumbers; }
            set { _noOfSerialNumbers = value; onPropertyChanged(); }
        }

        private string _itemMRP;
        public string ItemMRP
        {
            get { return _itemMRP; }
            set { _itemMRP = value; onPropertyChanged(); }
        }

        private string _salesPrice;
        public string SalesPrice
        {
            get { return _salesPrice; }
            set { _salesPrice = value; onPropertyChanged(); }
        }

        private string _altQty;
        public string AltQty
        {
            get { return _altQty; }
            set { _altQty = value; onPropertyChanged(); }
        }

        /// <summary>
        /// These are computed from fields and settings, so they raise no notification on their own.
        /// SetData raises them explicitly after _altCurUnitReq changes.
        /// </summary>
        public bool IsAltQtyVisible => _altCurUnitReq && CompSettings.MaintainItemSNAltUnitAlso;
        public bool IsMRPVisible => CompSettings.MaintainMRPwithSrNo;
        public bool IsSalesPriceVisible => CompSettings.MaintainSalesPricewithSrNo;

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor only fills placeholder values. SetData overwrites every one of them, so
        /// it must be called before the dialog is shown.
        /// </summary>
        public ItemSNAutoGenViewModel()
        {
            initializeCommands();
            initializeTopMenu();
            initializeDefaults();
        }

        #endregion

        #region Initialization

        private void initializeCommands()
        {
            OkCommand = new RelayCommand(executeOkCommand, canExecuteOkCommand);
            QuitCommand = new RelayCommand(executeQuitCommand);
            // Both commands share pickLastSerialNo; Gen passes true so the fetched serial is
            // incremented before it is loaded.
            PickLastSerialNoCommand = new RelayCommand(_ => pickLastSerialNo());
            GenNextSerialNoCommand = new RelayCommand(_ => pickLastSerialNo(true));
        }

        private void executeQuitCommand(object obj)
        {
            // EntryDone is cleared before RequestClose is raised, so the listener sees a
            // cancellation.
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private bool canExecuteOkCommand(object obj) { return true; }

        private void executeOkCommand(object obj)
        {
            // A failed validation has already shown a popup, so OK just returns and the dialog
            // stays open.
            if (!validateForm()) return;

            EntryDone = true;

            // Signal the code-behind via RequestClose so it can close the dialog
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = "Generate Auto Item Serial Numbers",
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Back behaves exactly like Quit.
        /// </summary>
        private void executeBackCommand(object obj)
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Goes back when the element sits in a navigation host with history, otherwise closes its
        /// window. An argument that is not a DependencyObject does nothing.
        /// </summary>
        private void closeForm(object obj)
        {
            if (obj is DependencyObject depObj)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (navService != null && navService.CanGoBack)
                    navService.GoBack();
                else
                    Window.GetWindow(depObj)?.Close();
            }
        }

        private void initializeDefaults()
        {
            ItemInfo = "Item : ABC ; WH : Main Store";
            MainQtyInfo = "Main Qty : 10.00 Pcs.";
            StartingSerialNo = "";
            NoOfSerialNumbers = "1";
            AltQty = "0";
            ItemMRP = "0";
            SalesPrice = "0";
        }

        #endregion

        #region SetData / GetData

        /// <summary>
        /// Call this from the code-behind before showing the window/page.
        /// </summary>
        public void SetData(ItemSerialNoDetail currentSerial, int row,
                            ItemSerialNoDetail lastRowSerial, ItemSerialNoInput input)
        {
            // A null current serial is replaced with a new detail object so loadVars always gets
            // an object. The last-row serial and the input may stay null and are null-checked
            // where they are used.
            _currentSerialData = currentSerial ?? new ItemSerialNoDetail();
            _currentRow = row;
            _lastRowSerialData = lastRowSerial;
            _inputData = input;
            // With a null input, the alt unit is treated as not required and the conversion factor
            // as 0.
            _altCurUnitReq = input?.AltCurUnitReq ?? false;
            _conFactor = input?.ConFactor ?? 0;
            EntryDone = false;

            // With a null input the name part is empty ("Item : "). The warehouse part is added
            // only when MultiGodown is on.
            string itemInfo = "Item : " + input?.ItemName;
            if (CompSettings.MultiGodown) itemInfo += " ; WH : " + input?.MCName;
            ItemInfo = itemInfo;

            double mainQty = input?.MainQty ?? 0;
            double altQty = input?.AltQty ?? 0;

            // "Main Qty : xx.xx Pcs.[ ; Alt Qty : yy.yy AltUnit.]"
            string qtyInfo = $"Main Qty : {mainQty:F2} {input?.MainCurUnitName ?? "Pcs."}";
            // Main 10 with unit "Box" gives "Main Qty : 10.00 Box". With the alt unit on and 2.5
            // "Ctn" it becomes "Main Qty : 10.00 Box ; Alt Qty : 2.50 Ctn". A null main unit name
            // shows "Pcs.".
            if (_altCurUnitReq && CompSettings.MaintainItemSNAltUnitAlso && altQty != 0)
                qtyInfo += $" ; Alt Qty : {altQty:F2} {input?.AltCurUnitName ?? ""}";
            MainQtyInfo = qtyInfo;

            StartingSerialNo = "";
            // The default count is the quantity still to cover from this row: main 10 at row 3
            // gives 8. The double is truncated, so 10.5 also gives 8, and anything under 1, such
            // as row 12, is raised to 1.
            NoOfSerialNumbers = Math.Max(1, (int)(mainQty - row + 1)).ToString();
            AltQty = "0.00";
            ItemMRP = "0.00";
            SalesPrice = "0.00";

            // Runs after the zeros are set, so a found serial or the input's defaults override
            // them, but only for fields whose setting is on.
            loadVars(_currentSerialData);

            onPropertyChanged(nameof(IsAltQtyVisible));
            onPropertyChanged(nameof(IsMRPVisible));
            onPropertyChanged(nameof(IsSalesPriceVisible));
        }

        /// <summary>
        /// Returns the filled values after the dialog/window closes.
        /// </summary>
        public AutoSerialNoGenResult GetData()
        {
            // A failed TryParse leaves 0, so a blank MRP or sales price comes back as 0. OK has
            // already rejected a count that is not a whole number of at least 1.
            int.TryParse(NoOfSerialNumbers, out int count);
            double.TryParse(AltQty, out double alt);
            double.TryParse(ItemMRP, out double mrp);
            double.TryParse(SalesPrice, out double sp);

            return new AutoSerialNoGenResult
            {
                StartingSerialNo = StartingSerialNo,
                Count = count,
                AltQty = alt,
                MRP = mrp,
                SalePrice = sp
            };
        }

        #endregion

        #region PickLastSerialNo

        /// <summary>
        /// On row 1 the source is the first entry of the input's LastSerialNo list, or else the
        /// repository's last serial for tmpItemCode. Later rows use the previous row's serial. A
        /// null or blank serial, or a failed increment, leaves the fields unchanged.
        /// </summary>
        public void pickLastSerialNo(bool increase = false)
        {
            ItemSerialNoDetail serial = null;

            if (_currentRow == 1)
            {
                // Try preloaded list first, then query database
                if (_inputData?.LastSerialNo != null && _inputData.LastSerialNo.Count > 0)
                {
                    serial = _inputData.LastSerialNo[0];
                }
                else
                {
                    // The repository comes from ServiceRegistry. If none is registered, or no
                    // input was set, serial stays null and the method returns quietly.
                    var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
                    if (repo != null && _inputData != null)
                        serial = repo.getLastItemSerialNumberDet((int)_inputData.tmpItemCode, true);
                }
            }
            else
            {
                serial = _lastRowSerialData;
            }

            if (serial == null || CommonFnc.blankStr(serial.SerialNo))
                return;

            if (increase)
            {
                string nextSerialNo = getIncrementedSerialNo(serial.SerialNo);
                if (CommonFnc.blankStr(nextSerialNo)) return;
                // The new value is written into the fetched detail object itself. For the
                // preloaded list and previous-row cases, repeated Gen therefore steps on: "A009",
                // then "A010", then "A011".
                serial.SerialNo = nextSerialNo;
            }

            loadVars(serial);
        }

        /// <summary>
        /// Fills StartingSerialNo and the enabled price fields from the serial when it has one, or
        /// else from the input's defaults. Fields whose setting is off are left alone, and the
        /// count is always recomputed, replacing any count the user typed.
        /// </summary>
        private void loadVars(ItemSerialNoDetail serialData)
        {
            if (serialData == null) return;

            if (!CommonFnc.blankStr(serialData.SerialNo))
            {
                StartingSerialNo = serialData.SerialNo;

                // Math.Abs shows a stored negative alt quantity as positive, so -2 becomes "2.00".
                if (_altCurUnitReq && CompSettings.MaintainItemSNAltUnitAlso)
                    AltQty = Math.Abs(serialData.AltQty).ToString("F2");

                if (CompSettings.MaintainMRPwithSrNo)
                {
                    // A zero stored MRP falls back to the input's item MRP; for example, an input
                    // of 149.5 shows "149.50". Sales price below follows the same rule.
                    if (CommonFnc.ifZero(serialData.MRP))
                    {
                        double mrp = _inputData?.ItemMRP ?? 0;
                        ItemMRP = mrp.ToString("F2");
                    }
                    else
                        ItemMRP = serialData.MRP.ToString("F2");
                }

                if (CompSettings.MaintainSalesPricewithSrNo)
                {
                    if (CommonFnc.ifZero(serialData.SalesPrice))
                    {
                        double sp = _inputData?.SalesPrice ?? 0;
                        SalesPrice = sp.ToString("F2");
                    }
                    else
                        SalesPrice = serialData.SalesPrice.ToString("F2");
                }
            }
            else
            {
                // No serial found: populate defaults from input
                if (_altCurUnitReq && CompSettings.MaintainItemSNAltUnitAlso)
                    AltQty = Math.Abs(_inputData?.ConFactor ?? 0).ToString("F2");

                // With no serial, MRP and sales price come straight from the input, and 0 is used
                // when the input is null.
                if (CompSettings.MaintainMRPwithSrNo)
                {
                    double mrp = _inputData?.ItemMRP ?? 0;
                    ItemMRP = mrp.ToString("F2");
                }

                if (CompSettings.MaintainSalesPricewithSrNo)
                {
                    double sp = _inputData?.SalesPrice ?? 0;
                    SalesPrice = sp.ToString("F2");
                }
            }

            // Same formula as in SetData: main quantity minus row plus one, truncated and at least
            // 1.
            NoOfSerialNumbers = Math.Max(1, (int)((_inputData?.MainQty ?? 0) - _currentRow + 1)).ToString();
        }

        #endregion

        #region getIncrementedSerialNo

        /// <summary>
        /// Splits the serial into front text, up to nine trailing digits and trailing non-digits,
        /// adds one to the digit block while keeping its width, and reassembles the parts. For
        /// "AB0099X": the end is "X", the digits are "0099" and the front is "AB", so 99+1=100 is
        /// padded to "0100", giving "AB0100X". A serial with no digits gives "".
        /// </summary>
        private string getIncrementedSerialNo(string p_SerialNo)
        {
            string lstrFrontString = "";
            string lstrEndString = "";
            string nums = "";
            bool numbersFound = false;

            // Extract trailing numbers from the serial string
            for (int i = p_SerialNo.Length - 1; i >= 0; i--)
            {
                // Scans from right to left. Non-digits seen before the first digit build the end
                // part. Once digits start, the first non-digit, or a tenth digit, marks where the
                // front part ends, and that character is kept in the front.
                string ch = p_SerialNo.Substring(i, 1);
                if (char.IsDigit(ch[0]) && nums.Length < 9)
                {
                    numbersFound = true;
                    nums += ch;
                }
                else if (!numbersFound)
                {
                    lstrEndString += ch;
                }
                else
                {
                    lstrFrontString = p_SerialNo.Substring(0, i + 1);
                    break;
                }
            }

            // Reverse both strings
            char[] numArr = nums.ToCharArray(); Array.Reverse(numArr); nums = new string(numArr);
            // Both parts were collected backwards, so they are reversed here; for example, "A12XY"
            // collects the end as "YX", which becomes "XY".
            char[] endArr = lstrEndString.ToCharArray(); Array.Reverse(endArr); lstrEndString = new string(endArr);

            // Increment
            if (!CommonFnc.blankStr(nums))
            {
                if (nums.Length <= 9)
                {
                    // With at most nine digits int.Parse cannot overflow, and 999999999 + 1 still
                    // fits in an int.
                    int incremented = int.Parse(nums) + 1;

                    // The width is kept while the number fits, so "0099" becomes "0100". When the
                    // number grows past the width it is used as is, so "999" becomes "1000".
                    if (nums.Length <= incremented.ToString().Length)
                        nums = incremented.ToString();
                    else
                        nums = ConvertHelper.PadLeftWithChar(incremented.ToString(), nums.Length, "0");

                    return lstrFrontString + nums + lstrEndString;
                }
                else
                {
                    PopupService.Instance.ShowWarning("Validation", "Item Serial Numbering part length can not be more than 9 digits.");
                    return "";
                }
            }

            // No trailing digits means there is nothing to increment, and pickLastSerialNo treats
            // the empty result as "leave the fields unchanged".
            return "";
        }

        #endregion

        #region Validation

        /// <summary>
        /// Runs on OK and shows one popup for the first problem it finds. The count must be a whole
        /// number of at least 1, and alt quantity, MRP and sales price may be blank but must parse
        /// as numbers when filled.
        /// </summary>
        private bool validateForm()
        {
            if (string.IsNullOrWhiteSpace(StartingSerialNo))
            {
                PopupService.Instance.FieldInvalidMsg("Item - Serial Number can not be blank.", "Invalid Data !!");
                return false;
            }

            if (!int.TryParse(NoOfSerialNumbers, out int count) || count < 1)
            {
                PopupService.Instance.FieldInvalidMsg("Main Quantity can not be less then 1.", "Invalid Data !!");
                return false;
            }

            if (!string.IsNullOrWhiteSpace(AltQty) && !double.TryParse(AltQty, out _))
            {
                PopupService.Instance.FieldInvalidMsg("Please enter valid Alt Qty.", "Invalid Data !!");
                return false;
            }

            if (!string.IsNullOrWhiteSpace(ItemMRP) && !double.TryParse(ItemMRP, out _))
            {
                PopupService.Instance.FieldInvalidMsg("Please enter valid Item MRP.", "Invalid Data !!");
                return false;
            }

            if (!string.IsNullOrWhiteSpace(SalesPrice) && !double.TryParse(SalesPrice, out _))
            {
                PopupService.Instance.FieldInvalidMsg("Please enter valid Sales Price.", "Invalid Data !!");
                return false;
            }

            return true;
        }

        #endregion

        #region IDataErrorInfo

        public string Error => null;

        /// <summary>
        /// These per-field checks cover only part of validateForm. A non-integer count such as
        /// "abc" gets no message here but is still rejected on OK, and AltQty is not checked here
        /// at all.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(StartingSerialNo) && string.IsNullOrWhiteSpace(StartingSerialNo))
                    return "Item - Serial Number can not be blank.";

                if (columnName == nameof(NoOfSerialNumbers))
                {
                    if (string.IsNullOrWhiteSpace(NoOfSerialNumbers))
                        return "No. of Serial Numbers is required.";
                    if (int.TryParse(NoOfSerialNumbers, out int n) && n < 1)
                        return "Main Quantity can not be less than 1.";
                }

                if (columnName == nameof(ItemMRP) && !string.IsNullOrWhiteSpace(ItemMRP) && !double.TryParse(ItemMRP, out _))
                    return "Please enter valid Item MRP.";

                if (columnName == nameof(SalesPrice) && !string.IsNullOrWhiteSpace(SalesPrice) && !double.TryParse(SalesPrice, out _))
                    return "Please enter valid Sales Price.";

                return null;
            }
        }

        #endregion
    }

    /// <summary>Result DTO for the auto generated serial numbers.</summary>
    public class AutoSerialNoGenResult
    {
        public string StartingSerialNo { get; set; }
        /// <summary>
        /// GetData fills these from the text fields, and any value that failed to parse is 0.
        /// </summary>
        public int Count { get; set; }
        public double AltQty { get; set; }
        public double MRP { get; set; }
        public double SalePrice { get; set; }
    }
}
