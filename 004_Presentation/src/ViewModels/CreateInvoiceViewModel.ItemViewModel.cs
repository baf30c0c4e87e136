// This piece of CreateInvoiceViewModel holds its item-grid row,
// ItemViewModel, with the members the invoice view pieces and frmStockJournalVchViewModel read and set;
// its fields follow Controller.DTOs.ItemDetail, which the rows are loaded from and saved to.
using Controller.DTOs;
using Domain.DTOs;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public partial class CreateInvoiceViewModel
    {
        public class ItemViewModel : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private void set<T>(ref T field, T value, [CallerMemberName] string name = null)
            {
                if (EqualityComparer<T>.Default.Equals(field, value)) return;
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }

            private int _srNo;
            private string _itemName, _alias, _af, _multiAliasName, _unit, _mainUnit, _altUnit, _itemMCName;
            private double _qty, _qtyMainUnit, _qtyAltUnit, _altQty, _freeQty, _freeQtyAlt, _conFactor, _tmpMainUCFactor;
            private double _price, _priceAltUnit, _priceAltCur, _priceAltUnitAltCur, _listPrice, _listPriceAltCur;
            private double _amount, _amtAltCur, _nettAmount, _nettPrice, _taxableAmt, _taxAmt, _taxPercent, _taxPercent1;
            private double _discount, _discountPercent, _discAmt, _markup, _markupPercent, _markupAmt;
            private double _schgAmt, _schgPercent, _addSchgAmt, _addSchgPercent;
            private double _mrp, _itemMRP, _salePrice, _salesPrice, _costPrice, _margin, _marginAppliedCostPrice, _marginAppliedMargin;
            private bool _priceOnAltUnit;
            private string _compoundDiscount, _compoundMarkup, _discountStructure, _markupStructure;

            public int SrNo { get => _srNo; set => set(ref _srNo, value); }
            public string ItemName { get => _itemName; set => set(ref _itemName, value); }
            public string Alias { get => _alias; set => set(ref _alias, value); }
            public string AF { get => _af; set => set(ref _af, value); }
            public string MultiAliasName { get => _multiAliasName; set => set(ref _multiAliasName, value); }
            public string Unit { get => _unit; set => set(ref _unit, value); }
            public string MainUnit { get => _mainUnit; set => set(ref _mainUnit, value); }
            public string AltUnit { get => _altUnit; set => set(ref _altUnit, value); }
            public string ItemMCName { get => _itemMCName; set => set(ref _itemMCName, value); }
            public double Qty { get => _qty; set => set(ref _qty, value); }
            public double QtyMainUnit { get => _qtyMainUnit; set => set(ref _qtyMainUnit, value); }
            public double QtyAltUnit { get => _qtyAltUnit; set => set(ref _qtyAltUnit, value); }
            public double AltQty { get => _altQty; set => set(ref _altQty, value); }
            public double FreeQty { get => _freeQty; set => set(ref _freeQty, value); }
            public double FreeQtyAlt { get => _freeQtyAlt; set => set(ref _freeQtyAlt, value); }
            public double ConFactor { get => _conFactor; set => set(ref _conFactor, value); }
            public double Price { get => _price; set => set(ref _price, value); }
            public double PriceAltUnit { get => _priceAltUnit; set => set(ref _priceAltUnit, value); }
            public double PriceAltCur { get => _priceAltCur; set => set(ref _priceAltCur, value); }
            public double PriceAltUnitAltCur { get => _priceAltUnitAltCur; set => set(ref _priceAltUnitAltCur, value); }
            public bool PriceOnAltUnit { get => _priceOnAltUnit; set => set(ref _priceOnAltUnit, value); }
            public double ListPrice { get => _listPrice; set => set(ref _listPrice, value); }
            public double ListPriceAltCur { get => _listPriceAltCur; set => set(ref _listPriceAltCur, value); }
            public double Amount { get => _amount; set => set(ref _amount, value); }
            public double AmtAltCur { get => _amtAltCur; set => set(ref _amtAltCur, value); }
            public double NettAmount { get => _nettAmount; set => set(ref _nettAmount, value); }
            public double NettPrice { get => _nettPrice; set => set(ref _nettPrice, value); }
            public double TaxableAmt { get => _taxableAmt; set => set(ref _taxableAmt, value); }
            public double TaxAmt { get => _taxAmt; set => set(ref _taxAmt, value); }
            public double TaxPercent { get => _taxPercent; set => set(ref _taxPercent, value); }
            public double TaxPercent1 { get => _taxPercent1; set => set(ref _taxPercent1, value); }
            public double Discount { get => _discount; set => set(ref _discount, value); }
            public double DiscountPercent { get => _discountPercent; set => set(ref _discountPercent, value); }
            public double DiscAmt { get => _discAmt; set => set(ref _discAmt, value); }
            public string CompoundDiscount { get => _compoundDiscount; set => set(ref _compoundDiscount, value); }
            public string DiscountStructure { get => _discountStructure; set => set(ref _discountStructure, value); }
            public double Markup { get => _markup; set => set(ref _markup, value); }
            public double MarkupPercent { get => _markupPercent; set => set(ref _markupPercent, value); }
            public double MarkupAmt { get => _markupAmt; set => set(ref _markupAmt, value); }
            public string CompoundMarkup { get => _compoundMarkup; set => set(ref _compoundMarkup, value); }
            public string MarkupStructure { get => _markupStructure; set => set(ref _markupStructure, value); }
            public double SchgAmt { get => _schgAmt; set => set(ref _schgAmt, value); }
            public double SchgPercent { get => _schgPercent; set => set(ref _schgPercent, value); }
            public double AddSchgAmt { get => _addSchgAmt; set => set(ref _addSchgAmt, value); }
            public double AddSchgPercent { get => _addSchgPercent; set => set(ref _addSchgPercent, value); }
            public double MRP { get => _mrp; set => set(ref _mrp, value); }
            public double ItemMRP { get => _itemMRP; set => set(ref _itemMRP, value); }
            public double SalePrice { get => _salePrice; set => set(ref _salePrice, value); }
            public double SalesPrice { get => _salesPrice; set => set(ref _salesPrice, value); }
            public double CostPrice { get => _costPrice; set => set(ref _costPrice, value); }
            public double Margin { get => _margin; set => set(ref _margin, value); }
            public double MarginAppliedCostPrice { get => _marginAppliedCostPrice; set => set(ref _marginAppliedCostPrice, value); }
            public double MarginAppliedMargin { get => _marginAppliedMargin; set => set(ref _marginAppliedMargin, value); }

            // Flags and carried data the grid code keeps per row (not shown in the grid).
            public bool ConFactorUserEdited { get; set; }
            public bool CostPriceUserEdited { get; set; }
            public bool MarginUserEdited { get; set; }
            public bool SuppressAltQtyUpdate { get; set; }
            public ItemDescInfoDTO ItemDescInfo { get; set; }
            public ItemDTO tmpItemMast { get; set; }
            public int tmpMCCode { get; set; }
            public double tmpMainUCFactor { get; set; }
            public bool tmpDiscOnAmtUsed { get; set; }
            public bool tmpMkpOnAmtUsed { get; set; }
            public double tmpNettPriceAfterDiscount { get; set; }
            public double tmpNettPriceAfterMarkup { get; set; }
            public List<double> tmpTotalMarkupAmtCol { get; set; }
            public SchemeInfoDTO tmpSchemeInfo { get; set; }
            public List<BatchReference> tmpItemBatchesDet { get; set; }
            public List<ItemSerialNoDetail> SerialNoEntries { get; set; }
            public List<ParamStockDetails> ParamStockEntries { get; set; }
            /// <summary>The orders the row takes (Adjustment Against Orders, FrmOrderDet), saved in InvoiceDTO.AO.</summary>
            public List<ReferenceDTO> OrderRefs { get; set; }
            // The row members the view pieces read besides the above.
            private short _priceCategory;
            private string _batchNo;
            private double _itemMRPAltCur;
            /// <summary>Price category of the row (0 = the voucher's).</summary>
            public short PriceCategory { get => _priceCategory; set => set(ref _priceCategory, value); }
            public string BatchNo { get => _batchNo; set => set(ref _batchNo, value); }
            public double ItemMRPAltCur { get => _itemMRPAltCur; set => set(ref _itemMRPAltCur, value); }
            /// <summary>Item code the row's price category was last set for.</summary>
            public int OldItemCode { get; set; }
            /// <summary>A pricing-mode entry gave the row's price.</summary>
            public bool tmpPricingModeEntryFound { get; set; }
        }
    }
}
