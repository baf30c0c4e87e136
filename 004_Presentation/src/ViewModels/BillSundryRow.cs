using System.ComponentModel;
using System.Runtime.CompilerServices;
using Controller.Services;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One grid row for a bill sundry; Basis is cleared and locked whenever the named BS master row
    /// has AmountBasis 0.
    /// </summary>
    public class BillSundryRow : INotifyPropertyChanged
    {
        private string _bsName;
        private string _basis;
        private string _col;

        private bool _isBasisEnabled = true;
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Leaves Basis enabled; the fields stay null until set.
        /// </summary>
        public BillSundryRow() { }

        public int Index { get; set; }

        public BillSundryRow(int index, string bsName, string basis, string col)
        {
            Index = index;
            _bsName = bsName;
            _basis = basis;
            _col = col;

            // Basis is only meaningful when the BS contributes to totals
            // (AmountBasis != 0). Disable the Basis box up-front when
            // AmountBasis == 0 and clear any saved value.
            var (_, ab) = lookupBSMaster(bsName);
            // Only a found master row with AmountBasis exactly 0 locks Basis; an unknown name, an
            // empty name or a failed lookup leaves it enabled.
            bool isNonCalcable = (ab.HasValue && ab.Value == 0);
            _isBasisEnabled = !isNonCalcable;
            // Writes the fields directly, so no change notification fires while the row is being
            // built.
            if (isNonCalcable) _basis = "";
        }

        // Look up the named BSMast row. Returns (isValid, amountBasis):
        //   isValid    — true if name is empty / matches a BSMast row
        //   amountBasis — AmountBasis when found, null otherwise
        private static (bool isValid, int? amountBasis) lookupBSMaster(string bsName)
        {
            if (string.IsNullOrWhiteSpace(bsName)) return (true, null);
            try
            {
                // Runs a service lookup on every call, both when a row is built and on each
                // commit.
                var bs = new BSMastService().getBsMastByName(bsName.Trim());
                if (bs == null) return (false, null);
                return (true, bs.AmountBasis);
            }
            catch
            {
                // Service hiccup — don't punish the user.
                return (true, null);
            }
        }

        public void ValidateBSNameOnCommit()
        {
            var (isValid, amountBasis) = lookupBSMaster(_bsName);
            // An empty name counts as valid, so a blank row raises no popup.
            if (!isValid)
            {
                PopupService.Instance.FieldInvalidMsg(
                    $"Invalid BS{Index}",  "Invalid Data !");
            }

            // A failed or empty lookup gives a null AmountBasis, which re-enables Basis rather
            // than locking it.
            bool isNonCalcable = (amountBasis.HasValue && amountBasis.Value == 0);
            IsBasisEnabled = !isNonCalcable;
            // Goes through the property setters, unlike the constructor, so the bound Basis box
            // updates and clears at once.
            if (isNonCalcable) Basis = "";
        }

        /// <summary>
        ///  Name of Bill sundry 
        /// </summary>
        public string BSName
        {
            get => _bsName;
            set { _bsName = value; onPropertyChanged(nameof(BSName)); }
        }
        /// <summary>
        ///  Percentage or specific value or qty 
        /// </summary>
        public string Basis
        {
            get => _basis;
            set { _basis = value; onPropertyChanged(nameof(Basis)); }
        }

        /// <summary>
        /// B: before +basis / basis.val , A: after +, -basis / -basis.val ,  X: negative  
        /// </summary>
        public string Col
        {
            get => _col;
            set { _col = value; onPropertyChanged(nameof(Col)); }
        }

        /// <summary>
        /// false when the BS doesn't affect totals (AmountBasis == 0).
        /// </summary>
        public bool IsBasisEnabled
        {
            get => _isBasisEnabled;
            set { _isBasisEnabled = value; onPropertyChanged(nameof(IsBasisEnabled)); }
        }
    }
}
