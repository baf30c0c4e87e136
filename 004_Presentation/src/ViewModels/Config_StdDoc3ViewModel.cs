/*
 * Edits the column widths and header captions of an invoice body layout for one report id and
 * stores them in that report's document design. The constructor fills defaults through the
 * property setters and then lays any saved layout from PrintingService over them, writing backing
 * fields directly. Each Length setter recomputes Total and may fill in an empty caption. Save
 * checks every width, copies the UI values into the shared _invoiceCompInfoDTO, requires the
 * summed widths to be 80, 96 or 136, writes the design and raises Saved. ToDto mutates that one
 * DTO instance rather than building a new one, so the load, save and Saved event all share it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Printing.Services;
using Domain.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Bound to the body-config view; lengths stay strings so a text box can hold unparsed input,
    /// and parseLength turns any blank or non-numeric text into 0 wherever a number is needed.
    /// </summary>
    public class Config_StdDoc3ViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Report id handed to PrintingService on both load and save; ids 16, 17 and 18 also switch
        /// to the production defaults and disable the rate, discount, markup and tax columns.
        /// </summary>
        private int _vchRepId;
        /// <summary>
        /// Each column has a length/caption pair of fields; LoadFromDto writes these directly so no
        /// setter side effects run while a saved layout is applied.
        /// </summary>
        private string _snLength, _snCaption;
        private string _itemAliasLength, _itemAliasCaption;
        private string _itemNameLength, _itemNameCaption;
        private string _itemPrintNameLength, _itemPrintNameCaption;
        private string _itemGroupLength, _itemGroupCaption;
        private string _hsnSACLength, _hsnSACCaption;
        private string _optField1Length, _optField1Caption;
        private string _optField2Length, _optField2Caption;
        private string _taxRateRowLength, _taxRateRowCaption;
        private string _mrpLength, _mrpCaption;
        private string _qtyMainLength, _qtyMainCaption;
        private string _unitMainLength, _unitMainCaption;
        private string _qtyAltLength, _qtyAltCaption;
        private string _unitAltLength, _unitAltCaption;
        private string _qtyPkgLength, _qtyPkgCaption;
        private string _unitPkgLength, _unitPkgCaption;
        private string _conversionLength, _conversionCaption;
        private string _listPriceLength, _listPriceCaption;
        private string _discPercentLength, _discPercentCaption;
        private string _discAmtUnitLength, _discAmtUnitCaption;
        private string _totalDiscLength, _totalDiscCaption;
        private string _markupPercentLength, _markupPercentCaption;
        private string _mkpAmtUnitLength, _mkpAmtUnitCaption;
        private string _totalMkpLength, _totalMkpCaption;
        private string _nettPriceLength, _nettPriceCaption;
        private string _taxableAmtLength, _taxableAmtCaption;
        private string _cgstPercentLength, _cgstPercentCaption;
        private string _cgstAmtLength, _cgstAmtCaption;
        private string _sgstPercentLength, _sgstPercentCaption;
        private string _sgstAmtLength, _sgstAmtCaption;
        private string _igstPercentLength, _igstPercentCaption;
        private string _igstAmtLength, _igstAmtCaption;
        private string _cessPercentLength, _cessPercentCaption;
        private string _cessAmtLength, _cessAmtCaption;
        private string _addCessPercentLength, _addCessPercentCaption;
        private string _addCessAmtLength, _addCessAmtCaption;
        private string _amountLength, _amountCaption;

        /// <summary>
        /// Raised with a property name by the setters, and with string.Empty after a load or reset
        /// to refresh every binding at once.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        // Raised after a successful save with the resulting layout.
        public event EventHandler<InvoiceCompInfoDTO> Saved;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Holds one entry for the top bar, built once in the constructor.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Chains with id 0, which is not one of the production ids, so the regular defaults apply
        /// and the design for id 0 is loaded.
        /// </summary>
        public Config_StdDoc3ViewModel() : this(0) { }

        /// <summary>
        /// Starts as an empty DTO and is replaced by the loaded one only when LoadFromDto accepts
        /// it; ToDto writes into whichever instance is held here.
        /// </summary>
        private InvoiceCompInfoDTO _invoiceCompInfoDTO = new InvoiceCompInfoDTO();
        /// <summary>
        /// Holds "Y" or "N"; ToDto treats only an exact "Y" as true.
        /// </summary>
        private string _removeExtraGSTColumns = "N";

        /// <summary>
        /// Commands are created before defaults are applied; initializeDefaults must run before
        /// LoadFromDto so that a missing or empty saved layout leaves a complete default layout in
        /// place.
        /// </summary>
        public Config_StdDoc3ViewModel(int vchRepId)
        {
            _vchRepId = vchRepId;
            initializeTopMenu();
            SaveCommand = new RelayCommand(executeSave);
            ResetCommand = new RelayCommand(executeReset);
            initializeDefaults();
            // The layout kept with the report's document design comes back over the defaults.
            LoadFromDto(loadDesign().InvoiceCompInfo);
        }

        /// <summary>The report's document design, which keeps the body layout (new defaults when none is saved).</summary>
        private StdConfigDTO loadDesign()
        {
            // A new PrintingService reads the stored design for the current report id on every
            // call; save calls this again just before writing, so the design is re-read rather
            // than kept from construction.
            bool notFound = false;
            return new PrintingService().loadStdConfigDTO(_vchRepId, ref notFound, false);
        }

        /// <summary>
        /// The three listed report ids take the production path in initializeDefaults and turn off
        /// every Is*Enabled flag below.
        /// </summary>
        private bool isProductionVch => _vchRepId == 16
                                     || _vchRepId == 17
                                     || _vchRepId == 18;

        /// <summary>
        /// Every Is*Enabled flag below is ANDed with this, so for the production ids all of them
        /// are false whatever the company settings say.
        /// </summary>
        public bool IsItemRateFieldsEnabled => !isProductionVch;

        /// <summary>
        /// Follows the same condition as IsGstRowsEnabled, so the tax-rate column is available only
        /// in GST mode.
        /// </summary>
        public bool IsTaxRateRowEnabled => ShowGstRows && IsItemRateFieldsEnabled;
        public bool IsDiscountRowsEnabled => ShowDiscountRows && IsItemRateFieldsEnabled;
        public bool IsMarkupRowsEnabled => ShowMarkupRows && IsItemRateFieldsEnabled;
        public bool IsGstRowsEnabled => ShowGstRows && IsItemRateFieldsEnabled;
        public bool IsCessRowsEnabled => ShowCessRows && IsItemRateFieldsEnabled;
        public bool IsAddCessRowsEnabled => ShowAddCessRows && IsItemRateFieldsEnabled;

        /// <summary>
        /// Builds the single top-bar entry whose back button leaves the screen without saving.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Invoice Body Config.",
                    UsedForListing = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    ShowStarButton = false,
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Both commands are assigned once in the constructor and never replaced.
        /// </summary>
        public ICommand SaveCommand { get; }
        public ICommand ResetCommand { get; }

        // Visibility flags derived from Controller.Constants.CompSettings.
        public bool ShowGstRows => Controller.Constants.CompSettings.ApplicableGSTIndia
                                && Controller.Constants.CompSettings.SalesTaxType == 1;
        /// <summary>
        /// Cess rows need GST mode plus STSurcharge; add-cess rows further need
        /// SurchargeEnableAddCess, so add-cess is never shown without cess.
        /// </summary>
        public bool ShowCessRows => ShowGstRows
                                  && Controller.Constants.CompSettings.STSurcharge;
        public bool ShowAddCessRows => ShowGstRows
                                    && Controller.Constants.CompSettings.STSurcharge
                                    && Controller.Constants.CompSettings.SurchargeEnableAddCess;
        /// <summary>
        /// Discount rows are hidden only when ItemWiseDiscountType equals 3; markup rows follow the
        /// same rule on ItemWiseMarkupType.
        /// </summary>
        public bool ShowDiscountRows => Controller.Constants.CompSettings.ItemWiseDiscountType != 3;
        public bool ShowMarkupRows => Controller.Constants.CompSettings.ItemWiseMarkupType != 3;
        /// <summary>
        /// The same SalesTaxReports flag decides between the simple and full default layouts in
        /// initializeDefaults.
        /// </summary>
        public bool ShowHSNRow => Controller.Constants.CompSettings.SalesTaxReports;

        #region Properties

        /// <summary>
        /// Every Length setter follows the same order: store, notify, recompute Total, then fill a
        /// default caption only if the new value parses to a positive int and the caption is empty.
        /// For example "5" with no caption sets "S.N.", while "0", "abc" or an existing caption
        /// leaves it alone.
        /// </summary>
        public string SNLength
        {
            get => _snLength;
            set { _snLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_snCaption)) SNCaption = "S.N."; }
        }
        /// <summary>
        /// Caption setters only notify; they never affect Total or validation.
        /// </summary>
        public string SNCaption
        {
            get => _snCaption;
            set { _snCaption = value; onPropertyChanged(); }
        }

        public string ItemAliasLength
        {
            get => _itemAliasLength;
            set { _itemAliasLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_itemAliasCaption)) ItemAliasCaption = "Item Alias"; }
        }
        public string ItemAliasCaption
        {
            get => _itemAliasCaption;
            set { _itemAliasCaption = value; onPropertyChanged(); }
        }

        public string ItemNameLength
        {
            get => _itemNameLength;
            set { _itemNameLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_itemNameCaption)) ItemNameCaption = "Item Name"; }
        }
        public string ItemNameCaption
        {
            get => _itemNameCaption;
            set { _itemNameCaption = value; onPropertyChanged(); }
        }

        public string ItemPrintNameLength
        {
            get => _itemPrintNameLength;
            set { _itemPrintNameLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_itemPrintNameCaption)) ItemPrintNameCaption = "Item Print Name"; }
        }
        public string ItemPrintNameCaption
        {
            get => _itemPrintNameCaption;
            set { _itemPrintNameCaption = value; onPropertyChanged(); }
        }

        public string ItemGroupLength
        {
            get => _itemGroupLength;
            set { _itemGroupLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_itemGroupCaption)) ItemGroupCaption = "Item Group"; }
        }
        public string ItemGroupCaption
        {
            get => _itemGroupCaption;
            set { _itemGroupCaption = value; onPropertyChanged(); }
        }

        public string HSNSACLength
        {
            get => _hsnSACLength;
            set { _hsnSACLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_hsnSACCaption)) HSNSACCaption = "HSN/SAC"; }
        }
        public string HSNSACCaption
        {
            get => _hsnSACCaption;
            set { _hsnSACCaption = value; onPropertyChanged(); }
        }

        public string OptField1Length
        {
            get => _optField1Length;
            set { _optField1Length = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_optField1Caption)) OptField1Caption = "Optional Field 1"; }
        }
        public string OptField1Caption
        {
            get => _optField1Caption;
            set { _optField1Caption = value; onPropertyChanged(); }
        }

        public string OptField2Length
        {
            get => _optField2Length;
            set { _optField2Length = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_optField2Caption)) OptField2Caption = "Optional Field 2"; }
        }
        public string OptField2Caption
        {
            get => _optField2Caption;
            set { _optField2Caption = value; onPropertyChanged(); }
        }

        /// <summary>
        /// The tax-rate column's enabling depends on GST mode, but its width still counts in Total
        /// whenever it is non-zero.
        /// </summary>
        public string TaxRateRowLength
        {
            get => _taxRateRowLength;
            set { _taxRateRowLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_taxRateRowCaption)) TaxRateRowCaption = "Tax Rate(Row)"; }
        }
        public string TaxRateRowCaption
        {
            get => _taxRateRowCaption;
            set { _taxRateRowCaption = value; onPropertyChanged(); }
        }

        public string MRPLength
        {
            get => _mrpLength;
            set { _mrpLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_mrpCaption)) MRPCaption = "MRP"; }
        }
        public string MRPCaption
        {
            get => _mrpCaption;
            set { _mrpCaption = value; onPropertyChanged(); }
        }

        public string QtyMainLength
        {
            get => _qtyMainLength;
            set { _qtyMainLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_qtyMainCaption)) QtyMainCaption = "Qty(Main)"; }
        }
        public string QtyMainCaption
        {
            get => _qtyMainCaption;
            set { _qtyMainCaption = value; onPropertyChanged(); }
        }

        public string UnitMainLength
        {
            get => _unitMainLength;
            set { _unitMainLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_unitMainCaption)) UnitMainCaption = "Unit(Main)"; }
        }
        public string UnitMainCaption
        {
            get => _unitMainCaption;
            set { _unitMainCaption = value; onPropertyChanged(); }
        }

        public string QtyAltLength
        {
            get => _qtyAltLength;
            set { _qtyAltLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_qtyAltCaption)) QtyAltCaption = "Qty(Alt)"; }
        }
        public string QtyAltCaption
        {
            get => _qtyAltCaption;
            set { _qtyAltCaption = value; onPropertyChanged(); }
        }

        public string UnitAltLength
        {
            get => _unitAltLength;
            set { _unitAltLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_unitAltCaption)) UnitAltCaption = "Unit(Alt)"; }
        }
        public string UnitAltCaption
        {
            get => _unitAltCaption;
            set { _unitAltCaption = value; onPropertyChanged(); }
        }

        public string QtyPkgLength
        {
            get => _qtyPkgLength;
            set { _qtyPkgLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_qtyPkgCaption)) QtyPkgCaption = "Qty(Pkg)"; }
        }
        public string QtyPkgCaption
        {
            get => _qtyPkgCaption;
            set { _qtyPkgCaption = value; onPropertyChanged(); }
        }

        public string UnitPkgLength
        {
            get => _unitPkgLength;
            set { _unitPkgLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_unitPkgCaption)) UnitPkgCaption = "Unit(Pkg)"; }
        }
        public string UnitPkgCaption
        {
            get => _unitPkgCaption;
            set { _unitPkgCaption = value; onPropertyChanged(); }
        }

        public string ConversionLength
        {
            get => _conversionLength;
            set { _conversionLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_conversionCaption)) ConversionCaption = "Conversion"; }
        }
        public string ConversionCaption
        {
            get => _conversionCaption;
            set { _conversionCaption = value; onPropertyChanged(); }
        }

        public string ListPriceLength
        {
            get => _listPriceLength;
            set { _listPriceLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_listPriceCaption)) ListPriceCaption = "List Price"; }
        }
        public string ListPriceCaption
        {
            get => _listPriceCaption;
            set { _listPriceCaption = value; onPropertyChanged(); }
        }

        public string DiscPercentLength
        {
            get => _discPercentLength;
            set { _discPercentLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_discPercentCaption)) DiscPercentCaption = "Disc%"; }
        }
        public string DiscPercentCaption
        {
            get => _discPercentCaption;
            set { _discPercentCaption = value; onPropertyChanged(); }
        }

        public string DiscAmtUnitLength
        {
            get => _discAmtUnitLength;
            set { _discAmtUnitLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_discAmtUnitCaption)) DiscAmtUnitCaption = "Disc Amt/Unit"; }
        }
        public string DiscAmtUnitCaption
        {
            get => _discAmtUnitCaption;
            set { _discAmtUnitCaption = value; onPropertyChanged(); }
        }

        public string TotalDiscLength
        {
            get => _totalDiscLength;
            set { _totalDiscLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_totalDiscCaption)) TotalDiscCaption = "Total Disc."; }
        }
        public string TotalDiscCaption
        {
            get => _totalDiscCaption;
            set { _totalDiscCaption = value; onPropertyChanged(); }
        }

        public string MarkupPercentLength
        {
            get => _markupPercentLength;
            set { _markupPercentLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_markupPercentCaption)) MarkupPercentCaption = "Markup%"; }
        }
        public string MarkupPercentCaption
        {
            get => _markupPercentCaption;
            set { _markupPercentCaption = value; onPropertyChanged(); }
        }

        public string MkpAmtUnitLength
        {
            get => _mkpAmtUnitLength;
            set { _mkpAmtUnitLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_mkpAmtUnitCaption)) MkpAmtUnitCaption = "Mkp Amt/Unit"; }
        }
        public string MkpAmtUnitCaption
        {
            get => _mkpAmtUnitCaption;
            set { _mkpAmtUnitCaption = value; onPropertyChanged(); }
        }

        public string TotalMkpLength
        {
            get => _totalMkpLength;
            set { _totalMkpLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_totalMkpCaption)) TotalMkpCaption = "Total Mkp."; }
        }
        public string TotalMkpCaption
        {
            get => _totalMkpCaption;
            set { _totalMkpCaption = value; onPropertyChanged(); }
        }

        public string NettPriceLength
        {
            get => _nettPriceLength;
            set { _nettPriceLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_nettPriceCaption)) NettPriceCaption = "Nett Price"; }
        }
        public string NettPriceCaption
        {
            get => _nettPriceCaption;
            set { _nettPriceCaption = value; onPropertyChanged(); }
        }

        public string TaxableAmtLength
        {
            get => _taxableAmtLength;
            set { _taxableAmtLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_taxableAmtCaption)) TaxableAmtCaption = "Taxable Amt"; }
        }
        public string TaxableAmtCaption
        {
            get => _taxableAmtCaption;
            set { _taxableAmtCaption = value; onPropertyChanged(); }
        }

        /// <summary>
        /// The auto-filled CGST, SGST and IGST captions match the defaults the GST caption helper
        /// maps old captions to.
        /// </summary>
        public string CGSTPercentLength
        {
            get => _cgstPercentLength;
            set { _cgstPercentLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_cgstPercentCaption)) CGSTPercentCaption = "CGST Rate"; }
        }
        public string CGSTPercentCaption
        {
            get => _cgstPercentCaption;
            set { _cgstPercentCaption = value; onPropertyChanged(); }
        }

        public string CGSTAmtLength
        {
            get => _cgstAmtLength;
            set { _cgstAmtLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_cgstAmtCaption)) CGSTAmtCaption = "CGST Amount"; }
        }
        public string CGSTAmtCaption
        {
            get => _cgstAmtCaption;
            set { _cgstAmtCaption = value; onPropertyChanged(); }
        }

        public string SGSTPercentLength
        {
            get => _sgstPercentLength;
            set { _sgstPercentLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_sgstPercentCaption)) SGSTPercentCaption = "SGST Rate"; }
        }
        public string SGSTPercentCaption
        {
            get => _sgstPercentCaption;
            set { _sgstPercentCaption = value; onPropertyChanged(); }
        }

        public string SGSTAmtLength
        {
            get => _sgstAmtLength;
            set { _sgstAmtLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_sgstAmtCaption)) SGSTAmtCaption = "SGST Amount"; }
        }
        public string SGSTAmtCaption
        {
            get => _sgstAmtCaption;
            set { _sgstAmtCaption = value; onPropertyChanged(); }
        }

        public string IGSTPercentLength
        {
            get => _igstPercentLength;
            set { _igstPercentLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_igstPercentCaption)) IGSTPercentCaption = "IGST Rate"; }
        }
        public string IGSTPercentCaption
        {
            get => _igstPercentCaption;
            set { _igstPercentCaption = value; onPropertyChanged(); }
        }

        public string IGSTAmtLength
        {
            get => _igstAmtLength;
            set { _igstAmtLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_igstAmtCaption)) IGSTAmtCaption = "IGST Amount"; }
        }
        public string IGSTAmtCaption
        {
            get => _igstAmtCaption;
            set { _igstAmtCaption = value; onPropertyChanged(); }
        }

        public string CessPercentLength
        {
            get => _cessPercentLength;
            set { _cessPercentLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_cessPercentCaption)) CessPercentCaption = "Cess%"; }
        }
        public string CessPercentCaption
        {
            get => _cessPercentCaption;
            set { _cessPercentCaption = value; onPropertyChanged(); }
        }

        public string CessAmtLength
        {
            get => _cessAmtLength;
            set { _cessAmtLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_cessAmtCaption)) CessAmtCaption = "Cess Amt"; }
        }
        public string CessAmtCaption
        {
            get => _cessAmtCaption;
            set { _cessAmtCaption = value; onPropertyChanged(); }
        }

        public string AddCessPercentLength
        {
            get => _addCessPercentLength;
            set { _addCessPercentLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_addCessPercentCaption)) AddCessPercentCaption = "Add. Cess%"; }
        }
        public string AddCessPercentCaption
        {
            get => _addCessPercentCaption;
            set { _addCessPercentCaption = value; onPropertyChanged(); }
        }

        public string AddCessAmtLength
        {
            get => _addCessAmtLength;
            set { _addCessAmtLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_addCessAmtCaption)) AddCessAmtCaption = "Add. Cess Amt"; }
        }
        public string AddCessAmtCaption
        {
            get => _addCessAmtCaption;
            set { _addCessAmtCaption = value; onPropertyChanged(); }
        }

        public string AmountLength
        {
            get => _amountLength;
            set { _amountLength = value; onPropertyChanged(); calculateTotal(); if (int.TryParse(value, out int v) && v > 0 && string.IsNullOrEmpty(_amountCaption)) AmountCaption = "Amount"; }
        }
        public string AmountCaption
        {
            get => _amountCaption;
            set { _amountCaption = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Written as "Y" by both default routines and mapped from the saved bool on load.
        /// </summary>
        public string RemoveExtraGSTColumns
        {
            get => _removeExtraGSTColumns;
            set { _removeExtraGSTColumns = value; onPropertyChanged(); }
        }

        private string _total;
        /// <summary>
        /// Set only by calculateTotal; ToDto parses it into TotalLen, but save decides acceptance
        /// on its own re-summed value.
        /// </summary>
        public string Total
        {
            get => _total;
            set { _total = value; onPropertyChanged(); }
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// No object-level error is ever reported; only per-property errors come from the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Checks only property names ending in "Length", and skips them when empty. Any value that
        /// is not an int or falls outside 0–99 is flagged, so "120" and "-1" show an error while
        /// "2" does not. Save does not consult this indexer and applies its own rules.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                // Only validate the Length fields, never the Caption strings.
                if (columnName.EndsWith("Length") && !string.IsNullOrEmpty(getPropertyValue(columnName)))
                {
                    if (!int.TryParse(getPropertyValue(columnName), out int val) || val < 0 || val > 99)
                        result = "Length must be between 0 and 99";
                }
                return result;
            }
        }

        /// <summary>
        /// Looks the property up by name through reflection; an unknown name yields null, which the
        /// indexer treats as empty and so as valid.
        /// </summary>
        private string getPropertyValue(string propertyName)
        {
            var prop = GetType().GetProperty(propertyName);
            return prop?.GetValue(this)?.ToString();
        }

        #endregion

        /// <summary>
        /// Default widths sum to 136 before disabled groups are zeroed. The simple layout gives
        /// 4+45+15+11+16+13+16+16 = 136, and the full layout 4+27+11+8+7+11+(8+10)×3+14 = 136. With
        /// GST rows off, the full layout loses its 54 tax characters and totals 82, which save
        /// rejects.
        /// </summary>
        private void initializeDefaults()
        {
            if (isProductionVch)
            {
                // The production defaults set every rate and tax width to "0" themselves, so they
                // return without the disabled-field pass.
                initializeProductionVchDefaults();
                return;
            }

            // Without sales-tax reports the layout drops the HSN and GST columns and widens the
            // description, quantity, unit, price and amount columns instead.
            bool simple = !Controller.Constants.CompSettings.SalesTaxReports;

            // The caption is written to the backing field before the length setter runs, so the
            // setter sees a non-empty caption and keeps "S.N" instead of putting in its own
            // "S.N.".
            _snCaption = "S.N";
            SNLength = "4";

            // Zero widths leave captions untouched, because the setter fills a caption only for
            // positive values.
            ItemAliasLength = "0";
            ItemNameLength = "0";

            _itemPrintNameCaption = "Description of Goods";
            ItemPrintNameLength = simple ? "45" : "27";

            ItemGroupLength = "0";

            _hsnSACCaption = "HSN/SAC Code";
            HSNSACLength = simple ? "0" : "11";

            OptField1Length = "0";
            OptField2Length = "0";
            TaxRateRowLength = "0";
            MRPLength = "0";

            _qtyMainCaption = "Qty.";
            QtyMainLength = simple ? "15" : "8";

            _unitMainCaption = "Unit";
            UnitMainLength = simple ? "11" : "7";

            QtyAltLength = "0";
            UnitAltLength = "0";
            QtyPkgLength = "0";
            UnitPkgLength = "0";
            ConversionLength = "0";

            _listPriceCaption = "List Price";
            // List price and discount get widths only in the simple layout;
            // zeroDisabledFieldLengths may still clear them afterwards.
            ListPriceLength = simple ? "16" : "0";

            _discPercentCaption = "Discount";
            DiscPercentLength = simple ? "13" : "0";

            DiscAmtUnitLength = "0";
            TotalDiscLength = "0";
            MarkupPercentLength = "0";
            MkpAmtUnitLength = "0";
            TotalMkpLength = "0";

            _nettPriceCaption = "Price";
            NettPriceLength = simple ? "16" : "11";

            TaxableAmtLength = "0";

            _cgstPercentCaption = "CGST Rate";
            CGSTPercentLength = simple ? "0" : "8";

            _cgstAmtCaption = "CGST Amount";
            CGSTAmtLength = simple ? "0" : "10";

            _sgstPercentCaption = "SGST Rate";
            SGSTPercentLength = simple ? "0" : "8";

            _sgstAmtCaption = "SGST Amount";
            SGSTAmtLength = simple ? "0" : "10";

            _igstPercentCaption = "IGST Rate";
            IGSTPercentLength = simple ? "0" : "8";

            _igstAmtCaption = "IGST Amount";
            IGSTAmtLength = simple ? "0" : "10";

            CessPercentLength = "0";
            CessAmtLength = "0";
            AddCessPercentLength = "0";
            AddCessAmtLength = "0";

            _amountCaption = "Amount";
            AmountLength = simple ? "16" : "14";

            // Goes through the setter, so the binding is notified.
            RemoveExtraGSTColumns = "Y";

            // Runs after every width is set, so defaults for groups the company settings disable
            // are cleared; for example, if discount rows are off, the simple layout's 13-character
            // discount column goes and Total drops to 123.
            zeroDisabledFieldLengths();
        }

        /// <summary>
        /// Production widths total 6+50+17+12+15+16+20 = 136, with every other column set to 0.
        /// </summary>
        private void initializeProductionVchDefaults()
        {
            _snCaption = "S.N";
            SNLength = "6";

            _itemPrintNameCaption = "Description of Goods";
            ItemPrintNameLength = "50";

            _hsnSACCaption = "HSN/SAC Code";
            HSNSACLength = "17";

            _qtyMainCaption = "Qty.";
            QtyMainLength = "12";

            _unitMainCaption = "Unit";
            UnitMainLength = "15";

            _nettPriceCaption = "Price";
            NettPriceLength = "16";

            _amountCaption = "Amount";
            AmountLength = "20";

            ItemAliasLength = "0";
            ItemNameLength = "0";
            ItemGroupLength = "0";
            OptField1Length = "0";
            OptField2Length = "0";
            TaxRateRowLength = "0";
            MRPLength = "0";
            QtyAltLength = "0";
            UnitAltLength = "0";
            QtyPkgLength = "0";
            UnitPkgLength = "0";
            ConversionLength = "0";

            ListPriceLength = "0";
            DiscPercentLength = "0";
            DiscAmtUnitLength = "0";
            TotalDiscLength = "0";
            MarkupPercentLength = "0";
            MkpAmtUnitLength = "0";
            TotalMkpLength = "0";
            TaxableAmtLength = "0";
            CGSTPercentLength = "0";
            CGSTAmtLength = "0";
            SGSTPercentLength = "0";
            SGSTAmtLength = "0";
            IGSTPercentLength = "0";
            IGSTAmtLength = "0";
            CessPercentLength = "0";
            CessAmtLength = "0";
            AddCessPercentLength = "0";
            AddCessAmtLength = "0";
            RemoveExtraGSTColumns = "Y";
        }

        /// <summary>
        /// Zeroes widths through the setters, so Total is recomputed each time, while captions are
        /// kept. Taxable Amt sits in the GST group, so it is cleared whenever GST rows are off; in
        /// non-GST mode ToDto then writes 0 into the sales-tax amount slot unless a width is typed
        /// in afterwards.
        /// </summary>
        private void zeroDisabledFieldLengths()
        {
            if (!IsTaxRateRowEnabled) TaxRateRowLength = "0";

            // List price depends only on the report id, not on any company setting.
            if (!IsItemRateFieldsEnabled) ListPriceLength = "0";

            if (!IsDiscountRowsEnabled)
            {
                DiscPercentLength = "0";
                DiscAmtUnitLength = "0";
                TotalDiscLength = "0";
            }
            if (!IsMarkupRowsEnabled)
            {
                MarkupPercentLength = "0";
                MkpAmtUnitLength = "0";
                TotalMkpLength = "0";
            }
            if (!IsGstRowsEnabled)
            {
                TaxableAmtLength = "0";
                CGSTPercentLength = "0";
                CGSTAmtLength = "0";
                SGSTPercentLength = "0";
                SGSTAmtLength = "0";
                IGSTPercentLength = "0";
                IGSTAmtLength = "0";
            }
            if (!IsCessRowsEnabled)
            {
                CessPercentLength = "0";
                CessAmtLength = "0";
            }
            if (!IsAddCessRowsEnabled)
            {
                AddCessPercentLength = "0";
                AddCessAmtLength = "0";
            }
        }

        /// <summary>
        /// Sums every Length property through parseLength, so blank or non-numeric text adds 0 and
        /// a negative number is subtracted. It runs from every Length setter, but LoadFromDto
        /// writes backing fields and so calls it once explicitly at the end.
        /// </summary>
        private void calculateTotal()
        {
            int total = 0;
            total += parseLength(SNLength);
            total += parseLength(ItemAliasLength);
            total += parseLength(ItemNameLength);
            total += parseLength(ItemPrintNameLength);
            total += parseLength(ItemGroupLength);
            total += parseLength(HSNSACLength);
            total += parseLength(OptField1Length);
            total += parseLength(OptField2Length);
            total += parseLength(TaxRateRowLength);
            total += parseLength(MRPLength);
            total += parseLength(QtyMainLength);
            total += parseLength(UnitMainLength);
            total += parseLength(QtyAltLength);
            total += parseLength(UnitAltLength);
            total += parseLength(QtyPkgLength);
            total += parseLength(UnitPkgLength);
            total += parseLength(ConversionLength);
            total += parseLength(ListPriceLength);
            total += parseLength(DiscPercentLength);
            total += parseLength(DiscAmtUnitLength);
            total += parseLength(TotalDiscLength);
            total += parseLength(MarkupPercentLength);
            total += parseLength(MkpAmtUnitLength);
            total += parseLength(TotalMkpLength);
            total += parseLength(NettPriceLength);
            total += parseLength(TaxableAmtLength);
            total += parseLength(CGSTPercentLength);
            total += parseLength(CGSTAmtLength);
            total += parseLength(SGSTPercentLength);
            total += parseLength(SGSTAmtLength);
            total += parseLength(IGSTPercentLength);
            total += parseLength(IGSTAmtLength);
            total += parseLength(CessPercentLength);
            total += parseLength(CessAmtLength);
            total += parseLength(AddCessPercentLength);
            total += parseLength(AddCessAmtLength);
            total += parseLength(AmountLength);
            Total = total.ToString();
        }

        // Legacy bare CGST/SGST/IGST captions ("X%", "X", "X Amt") are upgraded to the
        // descriptive defaults at load time. A customised caption is preserved as-is.
        // An empty caption on an enabled column (length > 0) gets the default.
        private static readonly System.Collections.Generic.HashSet<string> _oldGstDefaults =
            new System.Collections.Generic.HashSet<string>(
                System.StringComparer.OrdinalIgnoreCase)
            {
                "CGST%", "SGST%", "IGST%",
                "CGST",  "SGST",  "IGST",
                "CGST Amt", "SGST Amt", "IGST Amt"
            };

        /// <summary>
        /// Returns null for an empty caption on a hidden column, and the given default for an empty
        /// caption on a visible one. A listed bare caption is matched after trimming and ignoring
        /// case, so " cgst% " becomes "CGST Rate". Any other caption is returned untrimmed.
        /// </summary>
        private string fixGstCaption(string savedCaption, int length, string correctDefault)
        {
            if (string.IsNullOrEmpty(savedCaption))
                return (length > 0) ? correctDefault : null;
            if (_oldGstDefaults.Contains(savedCaption.Trim()))
                return correctDefault;
            return savedCaption;
        }

        /// <summary>
        /// Empty or non-numeric input gives 0, and surrounding spaces are accepted by int.TryParse;
        /// negative text such as "-5" comes back as -5.
        /// </summary>
        private int parseLength(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0;
            return int.TryParse(value, out int result) ? result : 0;
        }

        // ---- DTO ↔ ViewModel mapping ------------------------------------
        //
        // LoadFromDto populates the editable string fields from a saved
        // InvoiceCompInfoDTO. Returns silently if the DTO is null or carries no
        // widths; the ViewModel's already-initialized defaults are then preserved.
        public void LoadFromDto(InvoiceCompInfoDTO dto)
        {
            // A null DTO leaves the defaults and the empty working DTO in place.
            if (dto == null) return;
            // A saved config has at least one width (>0); otherwise keep the defaults.
            bool hasUsableDto = dto.SNLen > 0 || dto.ItemPrintNameLen > 0 || dto.ItemLen > 0
                             || dto.QtyLen > 0 || dto.UnitLen > 0 || dto.PriceLen > 0
                             || dto.AmountLen > 0 || dto.CommCodeLen > 0;
            // Only eight of the widths are checked, so a DTO whose only widths are in other
            // columns, such as the GST ones, is treated as unsaved and ignored.
            if (!hasUsableDto) return;
            // From here on the loaded instance is the one ToDto edits, so saving changes this
            // object in place and hands the same reference to Saved.
            _invoiceCompInfoDTO = dto;

            // Backing fields are assigned so no setter runs: captions are not auto-filled, and a
            // saved empty caption on a positive width stays empty except for the six
            // CGST/SGST/IGST captions below.
            _snLength   = dto.SNLen.ToString();             _snCaption   = dto.SNStr;
            _itemAliasLength    = dto.ItemAliasLen.ToString();        _itemAliasCaption    = dto.ItemAliasStr;
            _itemNameLength     = dto.ItemLen.ToString();             _itemNameCaption     = dto.ItemStr;
            _itemPrintNameLength= dto.ItemPrintNameLen.ToString();    _itemPrintNameCaption= dto.ItemPrintNameStr;
            _itemGroupLength    = dto.ItemGroupLen.ToString();        _itemGroupCaption    = dto.ItemGroupStr;
            _hsnSACLength       = dto.CommCodeLen.ToString();         _hsnSACCaption       = dto.CommCodeStr;
            _optField1Length    = dto.ItemOF1Len.ToString();          _optField1Caption    = dto.ItemOF1Str;
            _optField2Length    = dto.ItemOF2Len.ToString();          _optField2Caption    = dto.ItemOF2Str;
            _taxRateRowLength   = dto.ItemMastSTPercentLen.ToString();_taxRateRowCaption   = dto.ItemMastSTPercentStr;
            _mrpLength          = dto.ItemMRPLen.ToString();          _mrpCaption          = dto.ItemMRPStr;
            _qtyMainLength      = dto.QtyLen.ToString();              _qtyMainCaption      = dto.QtyStr;
            _unitMainLength     = dto.UnitLen.ToString();             _unitMainCaption     = dto.UnitStr;
            _qtyAltLength       = dto.QtyAltLen.ToString();           _qtyAltCaption       = dto.QtyAltStr;
            _unitAltLength      = dto.UnitAltLen.ToString();          _unitAltCaption      = dto.UnitAltStr;
            _qtyPkgLength       = dto.PackingQtyLen.ToString();       _qtyPkgCaption       = dto.PackingQtyStr;
            _unitPkgLength      = dto.PackingUnitLen.ToString();      _unitPkgCaption      = dto.PackingUnitStr;
            _conversionLength   = dto.ConFactorLen.ToString();        _conversionCaption   = dto.ConFactorStr;
            _listPriceLength    = dto.ListPriceLen.ToString();        _listPriceCaption    = dto.ListPriceStr;
            _discPercentLength  = dto.DiscountPercentLen.ToString();  _discPercentCaption  = dto.DiscountPercentStr;
            _discAmtUnitLength  = dto.DiscAmtLen.ToString();          _discAmtUnitCaption  = dto.DiscAmtStr;
            _totalDiscLength    = dto.TotDiscAmtLen.ToString();       _totalDiscCaption    = dto.TotDiscAmtStr;
            _markupPercentLength= dto.MarkupPercentLen.ToString();    _markupPercentCaption= dto.MarkupPercentStr;
            _mkpAmtUnitLength   = dto.MarkupAmtLen.ToString();        _mkpAmtUnitCaption   = dto.MarkupAmtStr;
            _totalMkpLength     = dto.TotMarkupAmtLen.ToString();     _totalMkpCaption     = dto.TotMarkupAmtStr;
            _nettPriceLength    = dto.PriceLen.ToString();            _nettPriceCaption    = dto.PriceStr;
            _amountLength       = dto.AmountLen.ToString();           _amountCaption       = dto.AmountStr;

            // The same condition as ShowGstRows, evaluated again here because the settings are
            // read live.
            bool isGst = Controller.Constants.CompSettings.ApplicableGSTIndia
                      && Controller.Constants.CompSettings.SalesTaxType == 1;
            // Taxable Amt is read from TaxableAmtLen in both modes, even though ToDto also copies
            // it into the sales-tax slot outside GST.
            _taxableAmtLength   = dto.TaxableAmtLen.ToString();       _taxableAmtCaption   = dto.TaxableAmtStr;
            // Outside GST mode the tax and cess fields keep the values initializeDefaults left,
            // which are "0" for every path that reaches this point.
            if (isGst)
            {
                // Only these six captions pass through the GST caption mapping; cess and add-cess
                // captions are used exactly as saved.
                _cgstPercentLength  = dto.CGSTLen.ToString();          _cgstPercentCaption  = fixGstCaption(dto.CGSTStr,    dto.CGSTLen,    "CGST Rate");
                _cgstAmtLength      = dto.CGSTAmtLen.ToString();       _cgstAmtCaption      = fixGstCaption(dto.CGSTAmtStr, dto.CGSTAmtLen, "CGST Amount");
                _sgstPercentLength  = dto.SGSTLen.ToString();          _sgstPercentCaption  = fixGstCaption(dto.SGSTStr,    dto.SGSTLen,    "SGST Rate");
                _sgstAmtLength      = dto.SGSTAmtLen.ToString();       _sgstAmtCaption      = fixGstCaption(dto.SGSTAmtStr, dto.SGSTAmtLen, "SGST Amount");
                _igstPercentLength  = dto.IGSTLen.ToString();          _igstPercentCaption  = fixGstCaption(dto.IGSTStr,    dto.IGSTLen,    "IGST Rate");
                _igstAmtLength      = dto.IGSTAmtLen.ToString();       _igstAmtCaption      = fixGstCaption(dto.IGSTAmtStr, dto.IGSTAmtLen, "IGST Amount");
                _cessPercentLength  = dto.CessLen.ToString();          _cessPercentCaption  = dto.CessStr;
                _cessAmtLength      = dto.CessAmtLen.ToString();       _cessAmtCaption      = dto.CessAmtStr;
                _addCessPercentLength = dto.AddCessLen.ToString();     _addCessPercentCaption = dto.AddCessStr;
                _addCessAmtLength   = dto.AddCessAmtLen.ToString();    _addCessAmtCaption   = dto.AddCessAmtStr;
            }
            // Maps the saved bool back to the "Y"/"N" string the view binds to.
            _removeExtraGSTColumns = dto.RemGstCol ? "Y" : "N";

            // The disabled-group pass runs after loading so that stored widths for columns the
            // current settings hide are cleared. The explicit total is still needed when nothing
            // was zeroed, because the backing-field writes above never triggered it.
            zeroDisabledFieldLengths();
            calculateTotal();

            // Push every backing field to its bound textbox in one go.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Writes the UI values into the held DTO and returns that same instance; fields it does
        /// not touch, such as PrnStyle, keep their earlier values. Appending "" turns a null
        /// caption into an empty string.
        /// </summary>
        public InvoiceCompInfoDTO ToDto()
        {
            var d = _invoiceCompInfoDTO;
            d.SNLen = parseLength(SNLength);                   d.SNStr = SNCaption + "";
            d.ItemAliasLen = parseLength(ItemAliasLength);     d.ItemAliasStr = ItemAliasCaption + "";
            d.ItemLen = parseLength(ItemNameLength);           d.ItemStr = ItemNameCaption + "";
            d.ItemPrintNameLen = parseLength(ItemPrintNameLength); d.ItemPrintNameStr = ItemPrintNameCaption + "";
            d.ItemGroupLen = parseLength(ItemGroupLength);     d.ItemGroupStr = ItemGroupCaption + "";
            d.CommCodeLen = parseLength(HSNSACLength);         d.CommCodeStr = HSNSACCaption + "";
            d.ItemOF1Len = parseLength(OptField1Length);       d.ItemOF1Str = OptField1Caption + "";
            d.ItemOF2Len = parseLength(OptField2Length);       d.ItemOF2Str = OptField2Caption + "";
            d.ItemMastSTPercentLen = parseLength(TaxRateRowLength); d.ItemMastSTPercentStr = TaxRateRowCaption + "";
            d.ItemMRPLen = parseLength(MRPLength);             d.ItemMRPStr = MRPCaption + "";
            d.QtyLen = parseLength(QtyMainLength);             d.QtyStr = QtyMainCaption + "";
            d.UnitLen = parseLength(UnitMainLength);           d.UnitStr = UnitMainCaption + "";
            d.QtyAltLen = parseLength(QtyAltLength);           d.QtyAltStr = QtyAltCaption + "";
            d.UnitAltLen = parseLength(UnitAltLength);         d.UnitAltStr = UnitAltCaption + "";
            d.PackingQtyLen = parseLength(QtyPkgLength);       d.PackingQtyStr = QtyPkgCaption + "";
            d.PackingUnitLen = parseLength(UnitPkgLength);     d.PackingUnitStr = UnitPkgCaption + "";
            d.ConFactorLen = parseLength(ConversionLength);    d.ConFactorStr = ConversionCaption + "";
            d.ListPriceLen = parseLength(ListPriceLength);     d.ListPriceStr = ListPriceCaption + "";
            d.DiscountPercentLen = parseLength(DiscPercentLength);  d.DiscountPercentStr = DiscPercentCaption + "";
            d.DiscAmtLen = parseLength(DiscAmtUnitLength);     d.DiscAmtStr = DiscAmtUnitCaption + "";
            d.TotDiscAmtLen = parseLength(TotalDiscLength);    d.TotDiscAmtStr = TotalDiscCaption + "";
            d.MarkupPercentLen = parseLength(MarkupPercentLength);  d.MarkupPercentStr = MarkupPercentCaption + "";
            d.MarkupAmtLen = parseLength(MkpAmtUnitLength);    d.MarkupAmtStr = MkpAmtUnitCaption + "";
            d.TotMarkupAmtLen = parseLength(TotalMkpLength);   d.TotMarkupAmtStr = TotalMkpCaption + "";
            d.PriceLen = parseLength(NettPriceLength);         d.PriceStr = NettPriceCaption + "";
            d.TaxableAmtLen = parseLength(TaxableAmtLength);   d.TaxableAmtStr = TaxableAmtCaption + "";
            d.AmountLen = parseLength(AmountLength);           d.AmountStr = AmountCaption + "";

            bool isGst = Controller.Constants.CompSettings.ApplicableGSTIndia
                      && Controller.Constants.CompSettings.SalesTaxType == 1;
            // In GST mode the GST, cess and add-cess widths and captions are copied, while state
            // cess and the sales-tax percent and amount slots are cleared.
            if (isGst)
            {
                d.CGSTLen = parseLength(CGSTPercentLength);        d.CGSTAmtLen = parseLength(CGSTAmtLength);
                d.SGSTLen = parseLength(SGSTPercentLength);        d.SGSTAmtLen = parseLength(SGSTAmtLength);
                d.IGSTLen = parseLength(IGSTPercentLength);        d.IGSTAmtLen = parseLength(IGSTAmtLength);
                d.CessLen = parseLength(CessPercentLength);        d.CessAmtLen = parseLength(CessAmtLength);
                d.AddCessLen = parseLength(AddCessPercentLength);  d.AddCessAmtLen = parseLength(AddCessAmtLength);
                // State cess has no slot in GST mode.
                d.StateCessLen = 0; d.StateCessAmtLen = 0;
                d.CGSTStr = CGSTPercentCaption + "";   d.CGSTAmtStr = CGSTAmtCaption + "";
                d.SGSTStr = SGSTPercentCaption + "";   d.SGSTAmtStr = SGSTAmtCaption + "";
                d.IGSTStr = IGSTPercentCaption + "";   d.IGSTAmtStr = IGSTAmtCaption + "";
                d.CessStr = CessPercentCaption + "";   d.CessAmtStr = CessAmtCaption + "";
                d.AddCessStr = AddCessPercentCaption + ""; d.AddCessAmtStr = AddCessAmtCaption + "";
                d.StateCessStr = ""; d.StateCessAmtStr = "";
                // The flag is stored in both branches from the same "Y" comparison.
                d.RemGstCol = RemoveExtraGSTColumns == "Y";
                d.STPercentLen = 0; d.STAmtLen = 0; d.STPercentStr = ""; d.STAmtStr = "";
            }
            else
            {
                // Outside GST the "Taxable Amt" column goes into the sales-tax amount slot.
                d.STAmtLen    = parseLength(TaxableAmtLength);
                // TaxableAmtLen was already set above, so outside GST mode the same width sits in
                // both TaxableAmtLen and STAmtLen.
                d.STAmtStr    = TaxableAmtCaption + "";

                // Every GST-only slot is cleared.
                d.STPercentLen = 0;             d.STPercentStr = "";
                d.CGSTLen = 0;                  d.CGSTStr = "";        d.CGSTAmtLen = 0;      d.CGSTAmtStr = "";
                d.SGSTLen = 0;                  d.SGSTStr = "";        d.SGSTAmtLen = 0;      d.SGSTAmtStr = "";
                d.IGSTLen = 0;                  d.IGSTStr = "";        d.IGSTAmtLen = 0;      d.IGSTAmtStr = "";
                d.CessLen = 0;                  d.CessStr = "";        d.CessAmtLen = 0;      d.CessAmtStr = "";
                d.AddCessLen = 0;               d.AddCessStr = "";     d.AddCessAmtLen = 0;   d.AddCessAmtStr = "";
                d.StateCessLen = 0;             d.StateCessStr = "";   d.StateCessAmtLen = 0; d.StateCessAmtStr = "";
                // Every GST-only width is zero on this path, so the DTO carries only the non-GST
                // columns plus the sales-tax amount.
                d.RemGstCol = RemoveExtraGSTColumns == "Y";
            }

            // PartyWiseItemCode has no UI control; it is always cleared.
            d.PartyWiseItemCodeLen = 0; d.PartyWiseItemCodeStr = "";

            // Copies the displayed Total; save later overwrites TotalLen with its own sum when
            // that sum is accepted.
            d.TotalLen = parseLength(Total);
            return d;
        }

        /// <summary>
        /// Sums the widths as the DTO holds them, including STAmtLen and the state-cess slots that
        /// have no UI. Outside GST mode the Taxable Amt width is therefore counted twice: a width
        /// of 10 adds 10 to Total but 20 here.
        /// </summary>
        private static int sumDtoLengthFields(InvoiceCompInfoDTO d)
        {
            return d.SNLen + d.ItemAliasLen + d.ItemLen + d.ItemPrintNameLen + d.ItemGroupLen
                 + d.CommCodeLen + d.ItemOF1Len + d.ItemOF2Len + d.ItemMastSTPercentLen + d.ItemMRPLen
                 + d.QtyLen + d.UnitLen + d.QtyAltLen + d.UnitAltLen + d.PackingQtyLen + d.PackingUnitLen
                 + d.ConFactorLen + d.ListPriceLen + d.DiscountPercentLen + d.DiscAmtLen + d.TotDiscAmtLen
                 + d.MarkupPercentLen + d.MarkupAmtLen + d.TotMarkupAmtLen + d.PriceLen
                 + d.TaxableAmtLen + d.STAmtLen
                 + d.CGSTLen + d.CGSTAmtLen + d.SGSTLen + d.SGSTAmtLen + d.IGSTLen + d.IGSTAmtLen
                 + d.CessLen + d.CessAmtLen + d.AddCessLen + d.AddCessAmtLen
                 + d.StateCessLen + d.StateCessAmtLen + d.AmountLen;
        }

        /// <summary>
        /// Maps 80 to 1 and 96 to 2; 136 and every other width map to 4.
        /// </summary>
        internal static int ResolvePrnStyleFor(int totalWidth)
        {
            switch (totalWidth)
            {
                case 80: return 1;
                case 96: return 2;
                case 136: return 4;
                default: return 4;
            }
        }

    /// <summary>
    /// Save runs in order: per-field width check, ToDto, diagnostic console dump, then the total
    /// check that alone decides whether anything is written.
    /// </summary>
    private void executeSave(object obj)
        {
            // Reject stray 1-2 char widths before persisting.
            // 0 = intentional "hide this column" — always allowed.
            foreach (var fieldCheck in new[]
            {
                ("S.N.",              SNLength),
                ("Item Alias",        ItemAliasLength),
                ("Item Name",         ItemNameLength),
                ("Item Print Name",   ItemPrintNameLength),
                ("Item Group",        ItemGroupLength),
                ("HSN/SAC",           HSNSACLength),
                ("Opt Field 1",       OptField1Length),
                ("Opt Field 2",       OptField2Length),
                ("Tax Rate Row",      TaxRateRowLength),
                ("MRP",               MRPLength),
                ("Qty (Main)",        QtyMainLength),
                ("Unit (Main)",       UnitMainLength),
                ("Qty (Alt)",         QtyAltLength),
                ("Unit (Alt)",        UnitAltLength),
                ("Qty (Pkg)",         QtyPkgLength),
                ("Unit (Pkg)",        UnitPkgLength),
                ("Conversion",        ConversionLength),
                ("List Price",        ListPriceLength),
                ("Disc %",            DiscPercentLength),
                ("Disc Amt/Unit",     DiscAmtUnitLength),
                ("Total Disc",        TotalDiscLength),
                ("Markup %",          MarkupPercentLength),
                ("Mkp Amt/Unit",      MkpAmtUnitLength),
                ("Total Mkp",         TotalMkpLength),
                ("Nett Price",        NettPriceLength),
                ("Taxable Amt",       TaxableAmtLength),
                ("CGST %",            CGSTPercentLength),
                ("CGST Amt",          CGSTAmtLength),
                ("SGST %",            SGSTPercentLength),
                ("SGST Amt",          SGSTAmtLength),
                ("IGST %",            IGSTPercentLength),
                ("IGST Amt",          IGSTAmtLength),
                ("Cess %",            CessPercentLength),
                ("Cess Amt",          CessAmtLength),
                ("Add Cess %",        AddCessPercentLength),
                ("Add Cess Amt",      AddCessAmtLength),
                ("Amount",            AmountLength),
            })
            {
                // Blank or non-numeric text parses to 0 and passes. Any value from 1 to 2, and any
                // negative value, fails: "-1" and "2" are rejected, while "3" is accepted.
                int lenUi = parseLength(fieldCheck.Item2);
                if (lenUi != 0 && lenUi <= 2)
                {
                    Presentation.Services.PopupService.Instance.ShowWarning(
                        "Validation Error",
                        $"\"{fieldCheck.Item1}\" length must be greater than 2 (got {lenUi}). " +
                        $"Set it to 0 to hide the column or use a value > 2.");
                    // Stops at the first failing field, before ToDto, so the working DTO is
                    // untouched.
                    return;
                }
            }

            // Rebuild _invoiceCompInfoDTO from current UI values.
            ToDto();

            // ToDto's return value is ignored above because it has already written into this same
            // instance.
            var d = _invoiceCompInfoDTO;
            // Acceptance rests on the DTO-side sum, not on the displayed Total, so the two can
            // differ outside GST mode when Taxable Amt has a width.
            int uiSum = sumDtoLengthFields(d);
            int loggedTotal  = parseLength(Total);
            bool isGst = Controller.Constants.CompSettings.ApplicableGSTIndia
                      && Controller.Constants.CompSettings.SalesTaxType == 1;
            // Pairs each UI width with the DTO slot it was written to; the Taxable Amt→STAmt row
            // expects 0 in GST mode, and the state-cess rows have no UI value.
            var fields = new (string FieldName, int Ui, int Dto)[]
            {
                ("SN",                   parseLength(SNLength),             d.SNLen),
                ("ItemAlias",            parseLength(ItemAliasLength),      d.ItemAliasLen),
                ("ItemName",             parseLength(ItemNameLength),       d.ItemLen),
                ("ItemPrintName",        parseLength(ItemPrintNameLength),  d.ItemPrintNameLen),
                ("ItemGroup",            parseLength(ItemGroupLength),      d.ItemGroupLen),
                ("HSN/SAC",              parseLength(HSNSACLength),         d.CommCodeLen),
                ("OptField1",            parseLength(OptField1Length),      d.ItemOF1Len),
                ("OptField2",            parseLength(OptField2Length),      d.ItemOF2Len),
                ("TaxRateRow",           parseLength(TaxRateRowLength),     d.ItemMastSTPercentLen),
                ("MRP",                  parseLength(MRPLength),            d.ItemMRPLen),
                ("QtyMain",              parseLength(QtyMainLength),        d.QtyLen),
                ("UnitMain",             parseLength(UnitMainLength),       d.UnitLen),
                ("QtyAlt",               parseLength(QtyAltLength),         d.QtyAltLen),
                ("UnitAlt",              parseLength(UnitAltLength),        d.UnitAltLen),
                ("QtyPkg",               parseLength(QtyPkgLength),         d.PackingQtyLen),
                ("UnitPkg",              parseLength(UnitPkgLength),        d.PackingUnitLen),
                ("Conversion",           parseLength(ConversionLength),     d.ConFactorLen),
                ("ListPrice",            parseLength(ListPriceLength),      d.ListPriceLen),
                ("DiscPercent",          parseLength(DiscPercentLength),    d.DiscountPercentLen),
                ("DiscAmtUnit",          parseLength(DiscAmtUnitLength),    d.DiscAmtLen),
                ("TotalDisc",            parseLength(TotalDiscLength),      d.TotDiscAmtLen),
                ("MarkupPercent",        parseLength(MarkupPercentLength),  d.MarkupPercentLen),
                ("MkpAmtUnit",           parseLength(MkpAmtUnitLength),     d.MarkupAmtLen),
                ("TotalMkp",             parseLength(TotalMkpLength),       d.TotMarkupAmtLen),
                ("NettPrice",            parseLength(NettPriceLength),      d.PriceLen),
                ("TaxableAmt→STAmt",     isGst ? 0 : parseLength(TaxableAmtLength),     d.STAmtLen),
                ("TaxableAmtCol",        parseLength(TaxableAmtLength),     d.TaxableAmtLen),
                ("CGSTPercent",          parseLength(CGSTPercentLength),    d.CGSTLen),
                ("CGSTAmt",              parseLength(CGSTAmtLength),        d.CGSTAmtLen),
                ("SGSTPercent",          parseLength(SGSTPercentLength),    d.SGSTLen),
                ("SGSTAmt",              parseLength(SGSTAmtLength),        d.SGSTAmtLen),
                ("IGSTPercent",          parseLength(IGSTPercentLength),    d.IGSTLen),
                ("IGSTAmt",              parseLength(IGSTAmtLength),        d.IGSTAmtLen),
                ("CessPercent",          parseLength(CessPercentLength),    d.CessLen),
                ("CessAmt",              parseLength(CessAmtLength),        d.CessAmtLen),
                ("AddCessPercent",       parseLength(AddCessPercentLength), d.AddCessLen),
                ("AddCessAmt",           parseLength(AddCessAmtLength),     d.AddCessAmtLen),
                ("(no UI)→StateCess",    0,                                 d.StateCessLen),
                ("(no UI)→StateCessAmt", 0,                                 d.StateCessAmtLen),
                ("Amount",               parseLength(AmountLength),         d.AmountLen),
            };
            // The running sums and per-row deltas go only to the console and do not affect whether
            // the layout is saved.
            int diagUiSum = 0; int diagDtoSum = 0;
            Console.WriteLine($"[STDDOC3-DIAG] isGstMode={isGst} | per-field UI vs DTO");
            Console.WriteLine($"[STDDOC3-DIAG] {"FieldName",-26} {"UI",4} {"DTO",4} {"Δ",4}  {"UIsum",6} {"DTOsum",6}");
            foreach (var (FieldName, Ui, Dto) in fields)
            {
                diagUiSum += Ui; diagDtoSum += Dto;
                int delta = Dto - Ui;
                string marker = delta != 0 ? "≠" : " ";
                Console.WriteLine($"[STDDOC3-DIAG] {FieldName,-26} {Ui,4} {Dto,4} {marker} {delta,3}  {diagUiSum,6} {diagDtoSum,6}");
            }
            Console.WriteLine($"[STDDOC3-DIAG] TOTALS — uiSum (calculateTotal-style)={diagUiSum}  dtoSum (sumDtoLengthFields)={diagDtoSum}  Total UI prop={loggedTotal}  TotalLen DTO={d.TotalLen}");

            // Only an exact sum of 80, 96 or 136 is saved; for example, the full default layout
            // with GST rows off sums to 82 and is refused.
            switch (uiSum)
            {
                case 80:
                case 96:
                case 136:
                    // TotalLen and PrnStyle are set on the shared DTO just before it is placed
                    // into the freshly loaded design.
                    _invoiceCompInfoDTO.TotalLen = uiSum;
                    _invoiceCompInfoDTO.PrnStyle = ResolvePrnStyleFor(uiSum);
                    // Kept with the report's document design, whose standard layout prints its body columns by it.
                    StdConfigDTO design = loadDesign();
                    design.InvoiceCompInfo = _invoiceCompInfoDTO;
                    // Writes the whole design back for the same report id, with its body layout
                    // replaced by the edited DTO.
                    new PrintingService().saveStdConfigDTO(design, _vchRepId, false);
                    // Subscribers receive the same instance the view model keeps editing, not a
                    // copy.
                    Saved?.Invoke(this, _invoiceCompInfoDTO);
                    // Navigation back happens only when the success popup is closed.
                    PopupService.Instance.ShowSuccess("Success", "Body configuration saved successfully!",
                        onClose: () => NavigationService.Instance.GoBack());
                    break;
                default:
                    // Nothing is written here, though the working DTO already holds the edited
                    // values from ToDto and a later save starts from them.
                    PopupService.Instance.ShowError("Validation Error", $"Total Characters must be 80 / 96 / 136 (got {uiSum})");
                    break;
            }
        }

 /// <summary>
 /// Reset reapplies the defaults through the setters but keeps the working DTO. Captions that the
 /// defaults do not set directly keep their current text, because a setter only fills an empty
 /// caption; a custom Item Alias caption, for instance, survives a reset.
 /// </summary>
 private void executeReset(object obj)
        {
            bool confirmed = Presentation.Services.PopupService.Instance
                .AskYesNo("Do you want to set default configuration?", "Confirm");
            if (!confirmed) return;
            initializeDefaults();
            // The default captions were written to backing fields without notification, so a full
            // refresh is needed for the view to show them.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        private void executeBackCommand(object obj)
        {
            // Leaves without saving; the edited values are not written anywhere.
            NavigationService.Instance.GoBack();
        }
    }
}
