/*
 * Backs the branch-wise price editor for a single item. SetItemDTO copies every row of the item's
 * MaintainMultiBranchDet into new BranchWisePriceInfo objects. It also records the pricing
 * defaults and the unit names used for grid headers, then raises AfterSetItemDTO so the view can
 * rebuild. Saving raises BeforeSave so the view can flag errors through ValidationFailed, then
 * sets IsConfirmed and replaces the item's row list with the edited rows. Quit, and back in popup
 * mode, clear IsConfirmed and ask the host through RequestClose to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Branch Wise Price Information (frmGetItemPriceBranchWise).
    /// </summary>
    public class frmGetItemPriceBranchWiseViewModel : INotifyPropertyChanged
    {
        private ItemDTO _itemDTO;
        /// <summary>
        /// Working copies of the item's rows; the DTO keeps its own rows until executeSave replaces
        /// them.
        /// </summary>
        private List<BranchWisePriceInfo> _branchWisePriceInfoList = new List<BranchWisePriceInfo>();
        private bool _isPopupMode;

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler RequestClose;
        public event EventHandler BeforeSave;
        public event EventHandler AfterSetItemDTO; // Raised so the View can (re)populate

        public bool IsConfirmed { get; private set; }

        /// <summary>
        /// Set to true by subscribers to signal
        /// that validation failed — the form should NOT close.
        /// </summary>
        public bool ValidationFailed { get; set; }

        /// <summary>
        /// The list of branch-wise price info rows — read by the form after IsConfirmed.
        /// </summary>
        public List<BranchWisePriceInfo> BranchWisePriceInfoList => _branchWisePriceInfoList;
        public int SalePricing { get; private set; }
        public int PurcPricing { get; private set; }

        public bool IsPopupMode
        {
            get => _isPopupMode;
            // Also notifies ShowTopBar, which is derived from this flag.
            set { _isPopupMode = value; onPropertyChanged(nameof(IsPopupMode)); onPropertyChanged(nameof(ShowTopBar)); }
        }
        public bool ShowTopBar => !_isPopupMode;

        // ─── Standalone / Heading ─────────────────────────────────────────────
        public string HeadingText => "Update Prices Branch wise";

        // ─── Legend 1 ─────────────────────────────────────────────────────────
        public string LegendLine1 =>
            "SP - Sale Price ,  PP - Purchase Price ,  M.S.P - Min. Sale Price ,  S.V.P - Self Value Price";

        // ─── Legend 2 ─────────────────────────────────────────────────────────
        public string LegendLine2 =>
            "D.U. - Dual Unit ,  P.U. - Packaging Unit ,  Disc. - Discount ,  Mkp - Markup ,  (Cmd) - Compound";

        /// <summary>
        /// MainUnit name from ItemDTO — used to build dynamic grid column headers.
        /// </summary>
        public string MainUnitName { get; private set; } = "";
        public string AltUnitName { get; private set; } = "";
        public string PackagingUnitName { get; private set; } = "";

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ICommand SaveCommand => saveCommand;
        public ICommand QuitCommand => quitCommand;

        private readonly RelayCommand saveCommand;
        private readonly RelayCommand quitCommand;

        public frmGetItemPriceBranchWiseViewModel()
        {
            saveCommand = new RelayCommand(_ => executeSave());

            quitCommand = new RelayCommand(_ => executeQuit());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel 
                { 
                    TitleText = "Branch Wise Price Information",
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new Commands.RelayCommand(backCmdExecute)
                }
            };
        }

        /// <summary>
        /// Sets the ItemDTO whose MaintainMultiBranchDet (branch-wise price info) should be edited.
        /// </summary>
        public void SetItemDTO(ItemDTO dto)
        {
            _itemDTO = dto;
            // With a null DTO the pricing and unit values from any earlier call remain, while the
            // list is emptied and AfterSetItemDTO still fires so the grid clears.
            if (dto != null)
            {
                SalePricing = dto.DefaultPricesAppliedOnSales;
                PurcPricing = dto.DefaultPricesAppliedOnPurc;
                // Falls back from the name field to MainUnit or AltUnit and then to an empty
                // string, so headers never get null text.
                MainUnitName = dto.MainUnitName ?? dto.MainUnit ?? "";
                AltUnitName = dto.AltUnitName ?? dto.AltUnit ?? "";
                PackagingUnitName = dto.PackingUnitName ?? "";
            }

            // Copy all rows of the item for editing
            _branchWisePriceInfoList.Clear();
            if (dto?.MaintainMultiBranchDet != null)
            {
                foreach (var info in dto.MaintainMultiBranchDet)
                {
                    // Every row is kept whatever its tmpBranchCode, so the list saved later is
                    // exactly the grid's rows in grid order.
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
                    _branchWisePriceInfoList.Add(entry);
                }
            }

            AfterSetItemDTO?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Directly sets the branch-wise price info list.
        /// </summary>
        public void SetBranchWisePriceInfo(List<BranchWisePriceInfo> priceInfoList)
        {
            // Swaps in the given list object instead of refilling the current one; later reads and
            // the save use it, and null becomes an empty list.
            _branchWisePriceInfoList = priceInfoList ?? new List<BranchWisePriceInfo>();
        }

        private void executeSave()
        {
            // Cleared before BeforeSave so that a flag left by an earlier failed attempt cannot
            // block this save.
            ValidationFailed = false;
            BeforeSave?.Invoke(this, EventArgs.Empty);
            if (ValidationFailed)
            {
                IsConfirmed = false;
                return;
            }
            IsConfirmed = true;
            // Persist branch-wise price info back to ItemDTO
            if (_itemDTO != null)
            {
                // A new List is built, so rows added to or removed from the grid's list afterwards
                // do not change the DTO; the row objects themselves are still shared with it.
                _itemDTO.MaintainMultiBranchDet = new List<BranchWisePriceInfo>(_branchWisePriceInfoList);
            }
            // A popup host gets no success message; it closes and then checks IsConfirmed.
            if (_isPopupMode)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            PopupService.Instance.ShowSuccess(
                "Branch Wise Price Information",
                "Branch-wise prices saved successfully.");
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void executeQuit()
        {
            // Quit never writes to the DTO, so unless a save ran earlier the item keeps the rows
            // it had before the editor opened.
            IsConfirmed = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void backCmdExecute(object obj)
        {
            // In popup mode back behaves like quit; as a page it only navigates back and leaves
            // IsConfirmed as it was.
            if (_isPopupMode)
            {
                IsConfirmed = false;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
                NavigationService.Instance.GoBack();
        }
    }
}
