using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One HSN/SAC code row of the HSN Validation screen (FrmHSNValidation), as the GST repository gives the
    /// codes for bulk validation: code, its description and unit, with a tick for validating it.
    /// </summary>
    public class HSNValidationItemViewModel : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _status = "";

        public int SNo { get; set; }
        public string HSNCode { get; set; } = "";
        public string Description { get; set; } = "";
        public long UnitCode { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; onPropertyChanged(); }
        }

        /// <summary>Blank until the code has been checked.</summary>
        public string Status
        {
            get => _status;
            set { _status = value; onPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
