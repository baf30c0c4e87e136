/*
 * Holds one adjustment line's fields for binding. The setters of the string fields and of DiffAmt,
 * CGSTAmt and SGSTAmt raise PropertyChanged, while the remaining auto-properties carry data
 * silently. No setter recomputes tax. After DiffAmt or GSTPercent changes, a caller invokes
 * OnDiffAmtChanged or OnGSTPercentChanged. Both run CalculateTaxAmounts, which reads the rate
 * through ParseGSTPercent and writes CGSTAmt, SGSTAmt and, for the local split, TaxPercent1.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class AdjustmentItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every setter here passes nameof explicitly, so the CallerMemberName default only matters
        /// if a caller omits the name. A null name tells listeners that all properties changed.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _orgInvNo;

        public string OrgInvNo
        {
            get => _orgInvNo;
            set
            {
                _orgInvNo = value;
                OnPropertyChanged(nameof(OrgInvNo));
            }
        }

        private string _date;

        public string Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        private string _hsnsac;

        public string HSNSAC
        {
            get => _hsnsac;
            set
            {
                _hsnsac = value;
                OnPropertyChanged(nameof(HSNSAC));
            }
        }

        private string _unit;

        public string Unit
        {
            get => _unit;
            set
            {
                _unit = value;
                OnPropertyChanged(nameof(Unit));
            }
        }

        /// <summary>
        /// ItemSrNo and ActualSaleAmt, like the auto-properties from TaxPercent1 onward, raise no
        /// PropertyChanged, so a bound view does not refresh when code changes them after binding.
        /// </summary>
        public int ItemSrNo { get; set; }

        private double _diffAmt;

        public double DiffAmt
        {
            get => _diffAmt;
            set
            {
                _diffAmt = value;
                OnPropertyChanged(nameof(DiffAmt));
            }
        }

        public double ActualSaleAmt { get; set; }

        private string _gstPercent;

        public string GSTPercent
        {
            get => _gstPercent;
            set
            {
                _gstPercent = value;
                OnPropertyChanged(nameof(GSTPercent));
            }
        }

        private double _cgstAmt;

        public double CGSTAmt
        {
            get => _cgstAmt;
            set
            {
                _cgstAmt = value;
                OnPropertyChanged(nameof(CGSTAmt));
            }
        }

        private double _sgstAmt;

        public double SGSTAmt
        {
            get => _sgstAmt;
            set
            {
                _sgstAmt = value;
                OnPropertyChanged(nameof(SGSTAmt));
            }
        }

        public double TaxPercent1 { get; set; }
        public double SchgPercent { get; set; }
        public double AddSchgPercent { get; set; }
        public double SchgAmt { get; set; }
        public double AddSchgAmt { get; set; }
        public double AdvanceAmt { get; set; }
        public short ZeroTaxType { get; set; }
        public bool TaxOnMRP { get; set; }

        private string _natureOfTransaction;

        public string NatureOfTransaction
        {
            get => _natureOfTransaction;
            set
            {
                _natureOfTransaction = value;
                OnPropertyChanged(nameof(NatureOfTransaction));
            }
        }

        public long ItemCode { get; set; }
        public string ItemName { get; set; }
        public double ItemMainQty { get; set; }
        public double ItemAltQty { get; set; }
        public long VchCode { get; set; }
        public string SENO { get; set; }
        public long TaxCategoryCode { get; set; }
        public short ITCEligibility { get; set; }
        public short RCMNature { get; set; }
        public short DCNoteSection { get; set; }
        public long tmpRCMPartyCode { get; set; }
        public string RCMPartyName { get; set; }
        public string RCMAccName { get; set; }
        public string RCMGSTIN { get; set; }
        public long tmpRCMAccCode { get; set; }
        public double StateCessPercent { get; set; }
        public double StateCessAmt { get; set; }
        public short ITCClaimedStatus { get; set; }
        public short ITCClaimedMonth { get; set; }
        public short GSTR2BStatus { get; set; }
        public short GSTR2BMonth { get; set; }
        public short GSTR2BYear { get; set; }
        public long tmpUnitCode { get; set; }
        public string tmpMainUQC { get; set; }
        public string tmpAltUQC { get; set; }
        public long tmpSPAccCodeForGST { get; set; }
        public string PartyName { get; set; }
        public string AccName { get; set; }

        /// <summary>
        /// Recomputes CGSTAmt and SGSTAmt from DiffAmt and GSTPercent. When the rate parses to zero
        /// or less, or DiffAmt is zero, CGSTAmt and SGSTAmt are set to zero.
        /// </summary>
        public void CalculateTaxAmounts(bool isLocalType = true)
        {
            double gstPercentValue = ParseGSTPercent();

            if (gstPercentValue > 0 && DiffAmt != 0)
            {
                // The local split gives half the rate each to CGST and SGST. For example, DiffAmt
                // 1000 with GSTPercent "18%" gives halfPercent 9, CGSTAmt 90, SGSTAmt 90 and
                // TaxPercent1 9. A negative DiffAmt such as -500 at 12% gives -30 each, so the
                // sign carries through.
                if (isLocalType)
                {
                    double halfPercent = gstPercentValue / 2.0;
                    // Math.Round to two digits uses midpoint-to-even rounding by default. Both
                    // halves are rounded from the same product, so CGSTAmt and SGSTAmt always come
                    // out equal.
                    CGSTAmt = System.Math.Round(DiffAmt * halfPercent / 100.0, 2);
                    SGSTAmt = System.Math.Round(DiffAmt * halfPercent / 100.0, 2);
                    TaxPercent1 = halfPercent;
                }
                else
                {
                    // The non-local case puts the full rate into CGSTAmt: DiffAmt 1000 at 18%
                    // gives 180, with SGSTAmt 0. TaxPercent1 is not written here or in the zero
                    // branch, so it keeps whatever value it had before.
                    CGSTAmt = System.Math.Round(DiffAmt * gstPercentValue / 100.0, 2);
                    SGSTAmt = 0;
                }
            }
            else
            {
                CGSTAmt = 0;
                SGSTAmt = 0;
            }
        }

        /// <summary>
        /// Accepts text such as "18%" or " 12 ". A null, empty or unparsable value gives 0, which
        /// makes CalculateTaxAmounts set both tax amounts to zero.
        /// </summary>
        public double ParseGSTPercent()
        {
            if (string.IsNullOrEmpty(GSTPercent))
                return 0;
            // Every % sign is removed and surrounding whitespace trimmed before parsing.
            // double.TryParse uses the current culture, so whether "2.5" parses depends on the
            // machine's number format.
            string cleanedPercent = GSTPercent.Replace("%", "").Trim();
            if (double.TryParse(cleanedPercent, out double percent))
                return percent;
            return 0;
        }

        /// <summary>
        /// The DiffAmt setter only notifies and leaves CGSTAmt and SGSTAmt stale until this runs.
        /// The isLocalType passed decides whether the rate is split or put wholly into CGSTAmt.
        /// </summary>
        public void OnDiffAmtChanged(bool isLocalType = true)
        {
            CalculateTaxAmounts(isLocalType);
        }

        /// <summary>
        /// Performs the same recalculation as OnDiffAmtChanged, for use after GSTPercent changes.
        /// Both route through CalculateTaxAmounts, so the two triggers produce identical results
        /// for the same inputs.
        /// </summary>
        public void OnGSTPercentChanged(bool isLocalType = true)
        {
            CalculateTaxAmounts(isLocalType);
        }
    }
}
