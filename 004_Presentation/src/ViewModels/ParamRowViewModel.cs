/*
 * Holds one editable stock row with up to five parameter values, prices, quantity and barcode data
 * for a bound grid, plus the event args used by a barcode/MRP picker. Most setters raise
 * PropertyChanged. Qty and Price setters recompute Amount, while ListPrice and Disc setters first
 * derive Price from the list price and discount. CompSettings.EnableParamDisc decides whether Disc
 * is applied, and CompSettings.CurDecimal sets the rounding. LoadFromParamStockDetails fills the
 * row from a ParamStockDetails DTO, and ToParamStockDetails builds a new DTO, converting between
 * the decimal fields here and the DTO's doubles.
 */
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using System;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Several properties share one backing field, so writing one name changes what the other reads
    /// without running its side effects.
    /// </summary>
    public class ParamRowViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters omit the name and CallerMemberName supplies it; calculateAmount passes names
        /// explicitly because it writes fields directly.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string name = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Plain auto-property, so changing SN raises no notification.
        /// </summary>
        public int SN { get; set; }

        private string _param1;
        public string Param1
        {
            get { return _param1; }
            set { _param1 = value; onPropertyChanged(); }
        }

        private string _param2;
        public string Param2
        {
            get { return _param2; }
            set { _param2 = value; onPropertyChanged(); }
        }

        private string _param3;
        public string Param3
        {
            get { return _param3; }
            set { _param3 = value; onPropertyChanged(); }
        }

        private string _param4;
        public string Param4
        {
            get { return _param4; }
            set { _param4 = value; onPropertyChanged(); }
        }

        private string _param5;
        public string Param5
        {
            get { return _param5; }
            set { _param5 = value; onPropertyChanged(); }
        }

        private decimal _mrp;
        public decimal MRP
        {
            get { return _mrp; }
            set { _mrp = value; onPropertyChanged(); }
        }

        private decimal _salesPrice;
        public decimal SalesPrice
        {
            get { return _salesPrice; }
            set { _salesPrice = value; onPropertyChanged(); }
        }

        private decimal _qty;
        public decimal Qty
        {
            get { return _qty; }
            set { _qty = value; onPropertyChanged(); calculateAmount(); }
        }

        private decimal _altQty;
        public decimal AltQty
        {
            get { return _altQty; }
            set { _altQty = value; onPropertyChanged(); }
        }

        private decimal _listPrice;
        public decimal ListPrice
        {
            get { return _listPrice; }
            // Chains recalculation: calculatePriceFromListPrice sets Price, whose setter reruns
            // calculateAmount.
            set { _listPrice = value; onPropertyChanged(); calculatePriceFromListPrice(); }
        }

        private decimal _disc;
        public decimal Disc
        {
            get { return _disc; }
            // Re-derives Price only when ListPrice is positive; otherwise the discount just waits
            // for the next calculateAmount.
            set { _disc = value; onPropertyChanged(); calculatePriceFromListPrice(); }
        }

        private decimal _mkp;
        public decimal Mkp
        {
            get { return _mkp; }
            // Stored only; a markup change triggers no price or amount recalculation.
            set { _mkp = value; onPropertyChanged(); }
        }

        private decimal _price;
        public decimal Price
        {
            get { return _price; }
            set { _price = value; onPropertyChanged(); calculateAmount(); }
        }

        private decimal _amount;
        public decimal Amount
        {
            get { return _amount; }
            set { _amount = value; onPropertyChanged(); }
        }

        private decimal _nettAmount;
        public decimal NettAmount
        {
            get { return _nettAmount; }
            set { _nettAmount = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Shares _listPrice with ListPrice but skips the price derivation, so the list price can
        /// change without overwriting Price.
        /// </summary>
        public decimal ListPriceMain
        {
            get { return _listPrice; }
            set { _listPrice = value; onPropertyChanged(); }
        }

        private decimal _conFactor;
        public decimal ConFactor
        {
            get { return _conFactor; }
            set { _conFactor = value; onPropertyChanged(); }
        }

        private string _barcodeNo;
        public string BarcodeNo
        {
            get { return _barcodeNo; }
            set { _barcodeNo = value; onPropertyChanged(); }
        }

        private string _bcn;
        public string BCN
        {
            get { return _bcn; }
            set { _bcn = value; onPropertyChanged(); }
        }

        private long _autoBCN;
        public long AutoBCN
        {
            get { return _autoBCN; }
            set { _autoBCN = value; onPropertyChanged(); }
        }

        // ===== Param Alias properties =====
        private string _paramAlias1;
        private string _paramAlias2;
        private string _paramAlias3;
        private string _paramAlias4;
        private string _paramAlias5;

        // ===== Calculated Amount (Qty * Price) =====
        private void calculateAmount()
        {
            // Zero quantity forces Amount to 0 through the property; negative quantities go on and
            // give negative amounts.
            if (Qty == 0)
            {
                Amount = 0;
                return;
            }

           // The list price wins when positive, else the current unit price is the base.
           decimal basePrice = (ListPrice > 0) ? ListPrice : _price;
           decimal discountedPrice = basePrice;

            // Disc within ±100 is a percentage, larger magnitudes are an absolute amount: base 200
            // with Disc 10 gives 180, with Disc 150 gives 50, and Disc -10 gives 220.
            if (CompSettings.EnableParamDisc && Disc != 0)
            {
                if (Math.Abs(Disc) <= 100)
                    discountedPrice = basePrice - (basePrice * Disc / 100m);
                else
                    discountedPrice = basePrice - Disc;
            }

            // Fills an empty price from the discounted list price; writing the field instead of
            // Price avoids re-entering calculateAmount through the Price setter.
            if (ListPrice > 0 && CompSettings.EnableParamDisc && _price <= 0)
            {
                _price = Math.Round(discountedPrice, CompSettings.CurDecimal);
                onPropertyChanged(nameof(Price));
            }

            // A set price takes precedence over the discounted base: Qty 3 and Price 180 with
            // CurDecimal 2 give 540.00. The field is written and notification sent afterwards.
            if (_price > 0)
                _amount = Math.Round(Qty * _price, CompSettings.CurDecimal);
            else if (discountedPrice > 0)
                _amount = Math.Round(Qty * discountedPrice, CompSettings.CurDecimal);
            else
                _amount = 0;

            onPropertyChanged(nameof(Amount));
        }

        /// <summary>
        /// Without a positive list price it returns early, leaving a typed Price untouched.
        /// ListPrice 250 with Disc 4 gives Price 240, rounded to CurDecimal.
        /// </summary>
        public void calculatePriceFromListPrice()
        {
            if (ListPrice <= 0)
                return;
            decimal priceValue = ListPrice;
            if (CompSettings.EnableParamDisc && Disc != 0)
            {
                if (Math.Abs(Disc) <= 100)
                    priceValue = ListPrice - (ListPrice * Disc / 100m);
                else
                    priceValue = ListPrice - Disc;
            }
            // Going through the Price setter already runs calculateAmount once before the call
            // below.
            Price = Math.Round(priceValue, CompSettings.CurDecimal);
            calculateAmount();
        }

        // ===== Param accessors =====
        public void SetParam(int index, string value)
        {
            // Indexes outside 1 to 5 are ignored without error.
            switch (index)
            {
                case 1: Param1 = value; break;
                case 2: Param2 = value; break;
                case 3: Param3 = value; break;
                case 4: Param4 = value; break;
                case 5: Param5 = value; break;
            }
        }

        public string GetParam(int index)
        {
            switch (index)
            {
                case 1: return Param1;
                case 2: return Param2;
                case 3: return Param3;
                case 4: return Param4;
                case 5: return Param5;
                // An out-of-range index yields an empty string, but an in-range parameter that was
                // never set can still return null.
                default: return "";
            }
        }

        // ===== Param Alias accessors =====
        public string ParamAlias1
        {
            // Reads never return null; an unset alias comes back as an empty string.
            get { return _paramAlias1 ?? ""; }
            set { _paramAlias1 = value; onPropertyChanged(); }
        }
        public string ParamAlias2
        {
            get { return _paramAlias2 ?? ""; }
            set { _paramAlias2 = value; onPropertyChanged(); }
        }
        public string ParamAlias3
        {
            get { return _paramAlias3 ?? ""; }
            set { _paramAlias3 = value; onPropertyChanged(); }
        }
        public string ParamAlias4
        {
            get { return _paramAlias4 ?? ""; }
            set { _paramAlias4 = value; onPropertyChanged(); }
        }
        public string ParamAlias5
        {
            get { return _paramAlias5 ?? ""; }
            set { _paramAlias5 = value; onPropertyChanged(); }
        }

        public string GetParamAlias(int index)
        {
            switch (index)
            {
                case 1: return ParamAlias1;
                case 2: return ParamAlias2;
                case 3: return ParamAlias3;
                case 4: return ParamAlias4;
                case 5: return ParamAlias5;
                default: return "";
            }
        }

        /// <summary>
        /// Same 1 to 5 mapping as SetParam; other indexes are ignored.
        /// </summary>
        public void SetParamAlias(int index, string value)
        {
            switch (index)
            {
                case 1: ParamAlias1 = value; break;
                case 2: ParamAlias2 = value; break;
                case 3: ParamAlias3 = value; break;
                case 4: ParamAlias4 = value; break;
                case 5: ParamAlias5 = value; break;
            }
        }

        // ===== TmpConFactor / ListPriceAlt =====
        private decimal _listPriceAlt;
        public decimal ListPriceAlt
        {
            get { return _listPriceAlt; }
            set { _listPriceAlt = value; onPropertyChanged(); }
        }

        private decimal _altUnitPrice;
        public decimal AltUnitPrice
        {
            get { return _altUnitPrice; }
            set { _altUnitPrice = value; onPropertyChanged(); }
        }

        private decimal _mainUnitPrice;
        public decimal MainUnitPrice
        {
            get { return _mainUnitPrice; }
            set { _mainUnitPrice = value; onPropertyChanged(); }
        }

        private string _discountStr;
        public string DiscountStr
        {
            // Null is stored but read back as empty, which is what ToParamStockDetails tests
            // against.
            get { return _discountStr ?? ""; }
            set { _discountStr = value; onPropertyChanged(); }
        }

        private string _markupStr;
        public string MarkupStr
        {
            get { return _markupStr ?? ""; }
            set { _markupStr = value; onPropertyChanged(); }
        }

        private string _saleDisc;
        public string SaleDisc
        {
            get { return _saleDisc ?? ""; }
            set { _saleDisc = value; onPropertyChanged(); }
        }

        private string _purcDisc;
        public string PurcDisc
        {
            get { return _purcDisc ?? ""; }
            set { _purcDisc = value; onPropertyChanged(); }
        }
        private string _saleMarkup;
        public string SaleMarkup
        {
            get { return _saleMarkup ?? ""; }
            set { _saleMarkup = value; onPropertyChanged(); }
        }

        private string _purcMarkup;
        public string PurcMarkup
        {
            get { return _purcMarkup ?? ""; }
            set { _purcMarkup = value; onPropertyChanged(); }
        }

        private decimal _tmpNettPriceAfterDisc;
        public decimal TmpNettPriceAfterDisc
        {
            get { return _tmpNettPriceAfterDisc; }
            set { _tmpNettPriceAfterDisc = value; onPropertyChanged(); }
        }

        private decimal _tmpNettPriceAfterMarkup;
        public decimal TmpNettPriceAfterMarkup
        {
            get { return _tmpNettPriceAfterMarkup; }
            set { _tmpNettPriceAfterMarkup = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Lower-case twins of the Tmp properties share their backing fields, so either spelling
        /// reads and writes the same value.
        /// </summary>
        public decimal tmpNettPriceAfterDisc
        {
            get { return _tmpNettPriceAfterDisc; }
            set { _tmpNettPriceAfterDisc = value; onPropertyChanged(); }
        }

        public decimal tmpNettPriceAfterMarkup
        {
            get { return _tmpNettPriceAfterMarkup; }
            set { _tmpNettPriceAfterMarkup = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Double views over decimal fields; their setters bypass ConFactor, Disc, Mkp and Qty, so
        /// no price or amount is recalculated. A double that does not fit in decimal, such as NaN,
        /// throws OverflowException on the cast.
        /// </summary>
        public double TmpConFactor
        {
            get { return (double)_conFactor; }
            set { _conFactor = (decimal)value; onPropertyChanged(); }
        }

        public double Discount
        {
            get { return (double)_disc; }
            set { _disc = (decimal)value; onPropertyChanged(); }
        }

        public double Markup
        {
            get { return (double)_mkp; }
            set { _mkp = (decimal)value; onPropertyChanged(); }
        }

        public double MainQty
        {
            get { return (double)_qty; }
            set { _qty = (decimal)value; onPropertyChanged(); }
        }

        // ===== Helper: Load from ParamStockDetails DTO =====
        public void LoadFromParamStockDetails(ParamStockDetails entry)
        {
            // Order matters: Qty and ListPrice trigger recalculation with whatever Disc is
            // current, Disc then recalculates again, Price overwrites the derived price, and
            // Amount finally replaces the computed amount, so the stored DTO values win. A null
            // entry throws on the first access.
            SetParam(1, entry.Param1);
            SetParam(2, entry.Param2);
            SetParam(3, entry.Param3);
            SetParam(4, entry.Param4);
            SetParam(5, entry.Param5);
            MRP = (decimal)entry.MRP;
            SalesPrice = (decimal)entry.SalesPrice;
            Qty = (decimal)entry.MainQty;
            AltQty = (decimal)entry.AltQty;
            // Two statements share this line: the list price is set, then the discount.
            ListPrice = (decimal)entry.ListPriceMain;            Disc = (decimal)entry.Discount;
            Mkp = (decimal)entry.Markup;
            Price = (decimal)entry.MainUnitPrice;
            Amount = (decimal)entry.Amount;
            NettAmount = (decimal)entry.NettAmount;
            ConFactor = (decimal)entry.tmpConFactor;
            // The DTO's BCN goes into BarcodeNo; the BCN property of this row is left unchanged.
            BarcodeNo = entry.BCN;
            AutoBCN = entry.AutoBCN;
        }

        // ===== Helper: Convert to ParamStockDetails DTO =====
        /// <summary>
        /// Converts this ViewModel to a ParamStockDetails DTO.
        /// </summary>
        public ParamStockDetails ToParamStockDetails()
        {
           // Picks the net price after markup when a markup string and a positive markup net price
           // exist, else the net price after discount on the same terms, else Price.
           double effectiveUnitPrice;
           if (!string.IsNullOrEmpty(MarkupStr) && TmpNettPriceAfterMarkup > 0)
               effectiveUnitPrice = (double)TmpNettPriceAfterMarkup;
           else if (!string.IsNullOrEmpty(DiscountStr) && TmpNettPriceAfterDisc > 0)
               effectiveUnitPrice = (double)TmpNettPriceAfterDisc;
           else
               effectiveUnitPrice = (double)Price;
           // Absolute quantity is used only for the amount comparisons below; MainQty is still
           // exported with its sign.
           var qty = Math.Abs((double)Qty);
           // Price is swapped for the effective price only when it still equals the list price or
           // the discounted net price: ListPrice 100, Price 100, MarkupStr "10" and
           // TmpNettPriceAfterMarkup 110 export MainUnitPrice 110.
           var mainUnitPrice = (double)Price;           if (CommonFnc.EqualNums((double)Price, (double)ListPrice) ||
               CommonFnc.EqualNums((double)Price, (double)TmpNettPriceAfterDisc))
               mainUnitPrice = effectiveUnitPrice;
           var amount = (double)Amount;
           // Same test for the total: with Qty 2, ListPrice 100 and Amount 200, the amount matches
           // 100 × 2 and is exported as 110 × 2 = 220.
           if (CommonFnc.EqualNums((double)Amount, (double)ListPrice * qty) ||
               CommonFnc.EqualNums((double)Amount, (double)TmpNettPriceAfterDisc * qty))
               amount = effectiveUnitPrice * qty;
            // Discount and Markup prefer the parsed text over the numeric fields when text is
            // present.
            return new ParamStockDetails
            {
                Param1 = GetParam(1),
                Param2 = GetParam(2),
                Param3 = GetParam(3),
                Param4 = GetParam(4),
                Param5 = GetParam(5),
                MRP = (double)MRP,
                SalesPrice = (double)SalesPrice,
                MainQty = (double)Qty,
                AltQty = (double)AltQty,
                ListPriceMain = (double)ListPrice,
                ListPriceAlt = (double)ListPriceAlt,
                Discount = !string.IsNullOrEmpty(DiscountStr) ? CommonFnc.Text2Dbl(DiscountStr) : (double)Disc,
                Markup = !string.IsNullOrEmpty(MarkupStr) ? CommonFnc.Text2Dbl(MarkupStr) : (double)Mkp,
               DiscountStr = DiscountStr ?? "",
               MarkupStr = MarkupStr ?? "",
               MainUnitPrice = mainUnitPrice,
                AltUnitPrice = (double)AltUnitPrice,
               Amount = amount,
                NettAmount = (double)NettAmount,
                tmpConFactor = (double)ConFactor,
                tmpNettPriceAfterDisc = (double)TmpNettPriceAfterDisc,
                tmpNettPriceAfterMarkup = (double)TmpNettPriceAfterMarkup,
                BCN = BarcodeNo,
                AutoBCN = AutoBCN
            };
        }
    }

    /// <summary>
    /// Event args for the BCN MRP picker dialog.
    /// </summary>
    public class BCNMRPPickerEventArgs : EventArgs
    {
        /// <summary>
        /// Input values and the results (EntryDone, SelectedParamData) sit on one settable object,
        /// so a handler can write its choice back for the raiser to read after the event returns.
        /// </summary>
        public string BCN { get; set; }
        public System.Collections.Generic.List<ParamStockDetails> BCNMRPOptions { get; set; }
        public ParamStockDetails CurrentParamData { get; set; }
        public string ItemName { get; set; }
        public string MCName { get; set; }
        public bool EntryDone { get; set; }
        public ParamStockDetails SelectedParamData { get; set; }
    }
}
