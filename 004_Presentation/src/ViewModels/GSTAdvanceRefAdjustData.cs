/*
 * A plain data carrier with no logic and no change notification. It groups a collection of
 * GSTAdvanceRefAdjustViewModel.AdvanceRefItem rows, summary figures, party and voucher details and
 * several controller DTOs so they can be passed around as one object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class GSTAdvanceRefAdjustData
    {
        public ObservableCollection<GSTAdvanceRefAdjustViewModel.AdvanceRefItem> AdvanceRefItems
        {
            get; set;
        }
        /// <summary>
        /// Nullable, so a missing total differs from zero, unlike the three summary amounts below,
        /// which default to 0.
        /// </summary>
        public Decimal? TotalAdvanceAmount
        {
            get; set;
        }
        public string SummaryTaxRate
        {
            get; set;
        }
        public decimal SummaryAmountToBeAdjusted
        {
            get; set;
        }
        public decimal SummaryAmtAdjusted
        {
            get; set;
        }
        public decimal SummaryPendingAmt
        {
            get; set;
        }

        public long PartyCode { get; set; }
        public long VchCode { get; set; }
        public DateTime VchDate { get; set; }
        public int RecType { get; set; }
        public int LocType { get; set; }
        /// <summary>
        /// A double, unlike the decimal summaries, so arithmetic that mixes the two needs an
        /// explicit cast.
        /// </summary>
        public double PartyAmount { get; set; }
        public string PartyName { get; set; }
        public string PartyStateTinDigit { get; set; }
        public long PartyStateCode { get; set; }
        public VchGstSumDTO SalesTaxSummary { get; set; }
        public string VchNo { get; set; }
        public InvoiceDTO SaleVchData { get; set; }
        public STPTMastDTO StPtMast { get; set; }
        public List<ItemGstDetDTO> ValidatedItems { get; set; }

    }
}
