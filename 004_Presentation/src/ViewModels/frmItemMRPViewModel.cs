/*
 * Edits the MRP and sales price of one invoice line and writes them back into the caller's
 * ItemMRPInput. Initialize must run first: it fills the label and prices and works out which
 * fields are locked, and until then ValidateMrp returns early and executeSave writes nothing. Each
 * real change to MRP runs ValidateMrp, which asks InvoiceService for the last sales price at that
 * MRP to prefill or annotate SalesPrice. Save and Back both end in executeSave, which copies
 * unlocked values into the input and raises RequestClose; GetResult then hands back that same
 * object.
 */
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class frmItemMRPViewModel : ViewModelBase
    {
        /// <summary>
        /// Held by reference and edited in place by executeSave; it stays null until Initialize.
        /// </summary>
        private ItemMRPInput m_udtInput;
        private readonly InvoiceService _invoiceService;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _mrp;
        public string MRP
        {
            get => _mrp;
            set
            {
                // Validation runs only on a real change, so setting the same text again repeats no
                // lookup. The constructor's "0" reaches ValidateMrp while the input is still null,
                // so it returns at once.
                if (_mrp != value)
                {
                    _mrp = value;
                    OnPropertyChanged(nameof(MRP));
                    ValidateMrp();
                }
            }
        }

        private string _salesPrice;
        public string SalesPrice
        {
            get => _salesPrice;
            set { _salesPrice = value; OnPropertyChanged(nameof(SalesPrice)); }
        }

        private bool _isSalesPriceVisible;
        public bool IsSalesPriceVisible
        {
            get => _isSalesPriceVisible;
            set { _isSalesPriceVisible = value; OnPropertyChanged(nameof(IsSalesPriceVisible)); }
        }

        private string _itemNameLabel;
        public string ItemNameLabel
        {
            get => _itemNameLabel;
            set { _itemNameLabel = value; OnPropertyChanged(nameof(ItemNameLabel)); }
        }

        private string _lastSalesPriceInfo;
        public string LastSalesPriceInfo
        {
            get => _lastSalesPriceInfo;
            // Any non-empty text shows the info line; null or empty text hides it.
            set { _lastSalesPriceInfo = value; OnPropertyChanged(nameof(LastSalesPriceInfo)); IsLastSalesPriceInfoVisible = !string.IsNullOrEmpty(value); }
        }

        private bool _isLastSalesPriceInfoVisible;
        public bool IsLastSalesPriceInfoVisible
        {
            get => _isLastSalesPriceInfoVisible;
            set { _isLastSalesPriceInfoVisible = value; OnPropertyChanged(nameof(IsLastSalesPriceInfoVisible)); }
        }

        public ICommand SaveCommand { get; }
        public ICommand BackCommand { get; }

        private bool _canChangeMrp = true;
        public bool CanChangeMrp
        {
            get => _canChangeMrp;
            set { _canChangeMrp = value; OnPropertyChanged(nameof(CanChangeMrp)); }
        }

        private bool _canChangeSalesPrice = true;
        public bool CanChangeSalesPrice
        {
            get => _canChangeSalesPrice;
            set { _canChangeSalesPrice = value; OnPropertyChanged(nameof(CanChangeSalesPrice)); }
        }

        /// <summary>
        /// Holds the reason for the latest lock. When LoadVars and the opening-balance check both
        /// lock, the check's message is the one kept, because Initialize runs the check afterwards.
        /// </summary>
        private string _cantChangeMsg;

        public frmItemMRPViewModel()
        {
            _invoiceService = new InvoiceService();

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Input Item MRP",
                    UsedForListing = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand),
                },
            };

            MRP = "0";
            SalesPrice = "0";
            IsSalesPriceVisible = false;
            IsLastSalesPriceInfoVisible = false;

            SaveCommand = new RelayCommand(executeSave);
            BackCommand = new RelayCommand(executeBackCommand);
        }

        public void Initialize(ItemMRPInput input)
        {
            m_udtInput = input;
            LoadVars();
            DisplaySalePrice(m_udtInput.SalesPriceReq);

            if (m_udtInput.tmpOpBal)
            {
                string msg = "";
                // For an opening-balance line, CanChangeOpBal on the item master can lock both
                // prices at once, on top of any sales-price lock from LoadVars.
                if (!CommonFnc.CanChangeOpBal(MasterConstants.ITEM_MAST, out msg))
                {
                    CanChangeMrp = false;
                    CanChangeSalesPrice = false;
                    _cantChangeMsg = msg;
                }
            }
        }

        private void LoadVars()
        {
            // SrNo is shown one higher, so SrNo 0 appears as "S.No. 1".
            int displayIdx = m_udtInput.SrNo + 1;

            if (Controller.Constants.CompSettings.BatchByBatch && Controller.Constants.CompSettings.MaintainMRPwithBatch && !CommonFnc.blankStr(m_udtInput.BatchNo))
            {
                ItemNameLabel = "Item : " + m_udtInput.ItemName + " ( Batch No. : " + m_udtInput.BatchNo + " ; S.No. " + displayIdx.ToString() + " )";
            }
            else
            {
                ItemNameLabel = "Item : " + m_udtInput.ItemName + " ( S.No. " + displayIdx.ToString() + " )";
            }

            // With CurDecimal 2 the format is "N2" for both prices. SalesPrice is set before MRP
            // because setting MRP runs ValidateMrp, which must compare against the loaded sales
            // price, not the constructor's "0".
            string fmt = "N" + Controller.Constants.CompSettings.CurDecimal.ToString();
            SalesPrice = ConvertHelper.double2String((double?)m_udtInput.SalePrice, fmt);
            MRP = ConvertHelper.double2String((double?)m_udtInput.ItemMRP, fmt);

            // A line that already has a non-zero sale price and is not QtyIn gets its sales price
            // locked.
            if (!CommonFnc.ifZero(m_udtInput.SalePrice) && !m_udtInput.QtyIn)
            {
                CanChangeSalesPrice = false;
                _cantChangeMsg = "Sales Price cannot be changed.";
            }
        }

        private void DisplaySalePrice(bool visible)
        {
            IsSalesPriceVisible = visible;
        }

        private void ValidateMrp()
        {
            if (m_udtInput == null) return;

            double mrp = ConvertHelper.string2Double(MRP, 0);
            // The lookup happens only when a sales price is required and the MRP parses to
            // non-zero.
            if (m_udtInput.SalesPriceReq && !CommonFnc.ifZero(mrp))
            {
                double lastSalesPrice = 0;
                if (_invoiceService != null)
                {
                    lastSalesPrice = _invoiceService.GetItemLastSalePrice(
                        m_udtInput.tmpItemCode, m_udtInput.tmpMCCode,
                        m_udtInput.VchDate, mrp);
                }

                // Example: MRP 100 with a last sale price of 90 fills a zero SalesPrice with 90 in
                // CurDecimal format. If SalesPrice is already 85, it is kept and the info line
                // shows 90 instead. A zero last price changes nothing.
                if (!CommonFnc.ifZero(lastSalesPrice))
                {
                    double currentSalesPrice = ConvertHelper.string2Double(SalesPrice, 0);
                    if (CommonFnc.ifZero(currentSalesPrice))
                    {
                        SalesPrice = ConvertHelper.double2String((double?)lastSalesPrice, "N" + Controller.Constants.CompSettings.CurDecimal.ToString());
                        return;
                    }

                    if (!CommonFnc.ifZero(lastSalesPrice - currentSalesPrice))
                    {
                        LastSalesPriceInfo = "( Last Sales Price for this MRP : " + ConvertHelper.double2String((double?)lastSalesPrice, "N" + Controller.Constants.CompSettings.CurDecimal.ToString()) + " )";
                    }
                }
            }
        }

        public event EventHandler RequestClose;

        public bool IsSaved { get; private set; }

        /// <summary>
        /// Writes the parsed values back into the input object the caller passed in, so GetResult
        /// returns that same instance with the changes applied; a locked value (CanChangeMrp,
        /// CanChangeSalesPrice) stays as it came in.
        /// </summary>
        private void executeSave()
        {
            if (m_udtInput != null)
            {
                if (CanChangeMrp) m_udtInput.ItemMRP = ConvertHelper.string2Double(MRP, 0);
                // SalesPriceReq is forced to true, so the else branch never runs.
                m_udtInput.SalesPriceReq = true;
                if (m_udtInput.SalesPriceReq)
                {
                    if (CanChangeSalesPrice) m_udtInput.SalePrice = ConvertHelper.string2Double(SalesPrice, 0);
                }
                else
                {
                    m_udtInput.SalePrice = 0;
                }
            }
            // IsSaved and RequestClose are set even when Initialize never ran and nothing was
            // written.
            IsSaved = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void executeBackCommand()
        {
            // Back saves exactly like Save, so leaving by Back also writes the values and sets
            // IsSaved.
            executeSave();
        }

        public ItemMRPInput GetResult()
        {
            // Returns null if Initialize was never called.
            return m_udtInput;
        }
    }
}
