/*
 * Backs the date-wise item price editor, which loads its rows in one of two ways. SetItemDTO
 * copies an item's price rows into fresh BranchWisePriceInfo objects and exposes only the rows
 * whose tmpBranchCode is 0. SetData1 fills the same visible list from PIRData entries instead.
 * Both raise AfterSetItemDTO so the view can rebuild its grid. Saving raises BeforeSave so the
 * view can flag errors through ValidationFailed; when an ItemDTO was supplied, it then rebuilds
 * that DTO's MaintainMultiBranchDet from the hidden branch rows plus the edited rows. RequestClose
 * asks the host to close, and IsConfirmed tells the caller whether the edit was accepted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Date Wise Item Price form.
    /// </summary>
    public class DateWiseItemPriceViewModel : INotifyPropertyChanged
    {
        private ItemDTO _itemDTO;
        /// <summary>
        /// Rows shown and edited in the grid; rows loaded by SetItemDTO are the same objects held
        /// in _oldBranchWisePriceInfoList, so edits reach both lists.
        /// </summary>
        private List<BranchWisePriceInfo> _branchWisePriceInfoList = new List<BranchWisePriceInfo>();
        /// <summary>
        /// Every row copied by SetItemDTO, including rows with a branch code; executeSave takes the
        /// branch rows back out of it so they survive a save even though the grid never showed
        /// them.
        /// </summary>
        private List<BranchWisePriceInfo> _oldBranchWisePriceInfoList = new List<BranchWisePriceInfo>();
        private bool _isPopupMode;
        private string _warehouse;

        public event PropertyChangedEventHandler PropertyChanged;
        protected void onPropertyChanged([CallerMemberName] string prop = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
        }

        public event EventHandler RequestClose;
        public event EventHandler BeforeSave;
        public event EventHandler AfterSetItemDTO; // Raised so the View can (re)populate

        public TopBarMenuMasterViewModel TopMenu { get; set; }

        public bool IsConfirmed { get; private set; }

        /// <summary>
        /// Set to true by subscribers (e.g. the view's customGridCaptureErrors handler)
        /// to signal that validation failed and the form should NOT close.
        /// </summary>
        public bool ValidationFailed { get; set; }

        /// <summary>
        /// The list of branch-wise price info rows — read by the form to save back to ItemDTO.
        /// </summary>
        public List<BranchWisePriceInfo> BranchWisePriceInfoList => _branchWisePriceInfoList;

        public int SalePricing { get; private set; }
        public int PurcPricing { get; private set; }

        /// <summary>
        /// MainUnit name from ItemDTO — used to build dynamic grid column headers.
        /// </summary>
        public string MainUnitName { get; private set; } = "";
        public string AltUnitName { get; private set; } = "";
        public string PackagingUnitName { get; private set; } = "";

        /// <summary>
        /// Setting this also notifies ShowTopBar, because that value is derived from this flag and
        /// bindings to it would otherwise go stale.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                _isPopupMode = value;
                onPropertyChanged(nameof(IsPopupMode));
                onPropertyChanged(nameof(ShowTopBar));
            }
        }
        public bool ShowTopBar => !IsPopupMode;

        public string Warehouse
        {
            get => _warehouse;
            set { _warehouse = value; onPropertyChanged(nameof(Warehouse)); }
        }

        public ICommand SaveCommand { get; set; }

        public DateWiseItemPriceViewModel()
        {
            TopMenu = new TopBarMenuMasterViewModel();
            TopMenu.TitleText = "Date Wise Item Price";
            TopMenu.BackCommand = new RelayCommand(_ => onBackCommand());
            TopMenu.BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png");
            TopMenu.StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png");
            TopMenu.SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png");
            TopMenu.Export1Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export2Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            TopMenu.Export3Source = ImageLoader.LoadImage("Assets/Icons/Red_Color_Icons/mail.png");
            initializeCommands();
        }

        /// <summary>
        /// In popup mode the back arrow acts as cancel: IsConfirmed is cleared and the host is
        /// asked to close. Otherwise it steps back in the main window's frame, and does nothing
        /// when the main window is not a MainWindow or the frame has no history.
        /// </summary>
        private void onBackCommand()
        {
            if (IsPopupMode)
            {
                IsConfirmed = false;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                if (mainWindow != null && mainWindow.MainFrame.NavigationService.CanGoBack)
                    mainWindow.MainFrame.NavigationService.GoBack();
            }
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSave);
        }

        /// <summary>
        /// Called by the view's AssignItemDTOToControls to supply the ItemDTO.
        /// Populates branch-wise price info from the DTO's existing data.
        /// </summary>
        public void SetItemDTO(ItemDTO dto)
        {
            _itemDTO = dto;
            // With a null DTO the pricing and unit values from any earlier call remain, but both
            // lists are still emptied and AfterSetItemDTO still fires, so the grid is cleared.
            if (dto != null)
            {
                SalePricing = dto.DefaultPricesAppliedOnSales;
                PurcPricing = dto.DefaultPricesAppliedOnPurc;
                // Unit names fall back from the name field to the MainUnit or AltUnit field and
                // then to an empty string, so header text is never null.
                MainUnitName = dto.MainUnitName ?? dto.MainUnit ?? "";
                AltUnitName = dto.AltUnitName ?? dto.AltUnit ?? "";
                PackagingUnitName = dto.PackingUnitName ?? "";
            }

            // Keep all rows; show only rows without a branch (tmpBranchCode == 0)
            _branchWisePriceInfoList.Clear();
            _oldBranchWisePriceInfoList.Clear();
            if (dto?.MaintainMultiBranchDet != null)
            {
                foreach (var info in dto.MaintainMultiBranchDet)
                {
                    // Each row is a new object, so grid edits do not touch the DTO's own rows
                    // until executeSave replaces the DTO list.
                    var entry = new BranchWisePriceInfo
                    {
                        BranchName = info.BranchName,
                        WEFDate = info.WEFDate,
                        SalePrice = info.SalePrice,
                        PurchasePrice = info.PurchasePrice,
                        MRP = info.MRP,
                        MinSalePrice = info.MinSalePrice,
                        SelfValPrice = info.SelfValPrice,
                        SalePriceDU = info.SalePriceDU,
                        PurcPriceDU = info.PurcPriceDU,
                        MinSalePriceDU = info.MinSalePriceDU,
                        SalePricePU = info.SalePricePU,
                        PurcPricePU = info.PurcPricePU,
                        SalesDiscount = info.SalesDiscount,
                        PurcDiscount = info.PurcDiscount,
                        SalesMarkup = info.SalesMarkup,
                        PurcMarkup = info.PurcMarkup,
                        CompoundSaleDiscount = info.CompoundSaleDiscount,
                        CompoundPurcDiscount = info.CompoundPurcDiscount,
                        CompoundSaleMarkup = info.CompoundSaleMarkup,
                        CompoundPurcMarkup = info.CompoundPurcMarkup,
                        tmpBranchCode = info.tmpBranchCode,
                        tmpItemCode = info.tmpItemCode
                    };
                    _oldBranchWisePriceInfoList.Add(entry);
                    // Example: DTO rows with branch codes [0, 5, 0] give three entries in the old
                    // list and two visible rows; the row with code 5 stays hidden but is kept for
                    // the merge on save.
                    if (entry.tmpBranchCode == 0)
                        _branchWisePriceInfoList.Add(entry);
                }
            }

            AfterSetItemDTO?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Whether date-wise item price is being managed instead of branch-wise.
        /// </summary>
        public bool ItemDateWiseDet { get; private set; }
        public long PirItemCode { get; private set; }
        public int PirVchType { get; private set; }

        /// <summary>
        /// Populate existing price-list data for an item.
        /// </summary>
        public void SetData1(List<PIRData> p_Col, long itemCode, int vchType)
        {
            // Marks the editor as date-wise and records the item code and voucher type for the
            // caller to read back. Only the visible list is refilled; _itemDTO and the old list
            // are left as they were.
            ItemDateWiseDet = true;
            PirItemCode = itemCode;
            PirVchType = vchType;
            _branchWisePriceInfoList.Clear();
            // A null collection is treated as empty, which gives an empty grid rather than an
            // exception.
            p_Col = p_Col ?? new List<PIRData>();
            for (int i = 0; i < p_Col.Count; i++)
            {
                var d = p_Col[i];
                // PIRData fields go into BranchWisePriceInfo slots under other names: DiscPerc
                // into PurchasePrice, DiscAmt into PurcPriceDU, MarkUpPerc into MinSalePrice and
                // MarkupAmt into MinSalePriceDU. Any code that reads these rows back has to use
                // the same mapping.
                var entry = new BranchWisePriceInfo
                {
                    MRP = d.MRP,
                    WEFDate = d.PIRWEF,
                    PurchasePrice = d.DiscPerc,
                    PurcPriceDU = d.DiscAmt,
                    SalePrice = d.Price,
                    SalePriceDU = d.PriceDU,
                    MinSalePrice = d.MarkUpPerc,
                    MinSalePriceDU = d.MarkupAmt,
                    CompoundSaleDiscount = d.CompoundDiscount,
                    CompoundSaleMarkup = d.CompoundMarkup,
                    SalePricePU = d.PricePU
                };
                _branchWisePriceInfoList.Add(entry);
            }
            AfterSetItemDTO?.Invoke(this, EventArgs.Empty);
        }

        public void SetBranchWisePriceInfo(List<BranchWisePriceInfo> priceInfoList)
        {
            // Replaces the list object instead of refilling it. BranchWisePriceInfoList and the
            // save use the new list from here on, and null becomes an empty list.
            _branchWisePriceInfoList = priceInfoList ?? new List<BranchWisePriceInfo>();
        }

        private void executeSave(object obj)
        {
            // Reset before BeforeSave is raised so that a failure flagged on an earlier attempt
            // cannot block this one; a handler sets it to true to keep the form open.
            ValidationFailed = false;
            BeforeSave?.Invoke(this, EventArgs.Empty);
            if (ValidationFailed)
            {
                IsConfirmed = false;
                return;
            }
            IsConfirmed = true;
            // Without an ItemDTO, as when only SetData1 was used, nothing is written back and the
            // caller reads BranchWisePriceInfoList instead.
            if (_itemDTO != null)
            {
                // Merge: carry over rows that have a branch, then append the edited rows
                var merged = new List<BranchWisePriceInfo>();
                foreach (var old in _oldBranchWisePriceInfoList)
                {
                    if (old.tmpBranchCode != 0)
                        merged.Add(old);
                }
                // Row order changes on save: with old rows [0a, 5, 0b], the DTO ends up holding
                // [5, 0a, 0b], branch rows first and then the edited rows in grid order.
                merged.AddRange(_branchWisePriceInfoList);
                _itemDTO.MaintainMultiBranchDet = merged;
            }
            // A popup host gets no success message and simply closes; the caller then checks
            // IsConfirmed.
            if (IsPopupMode)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            PopupService.Instance.ShowSuccess(
                "Date Wise Item Price",
                "Date-wise item prices saved successfully.");
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
