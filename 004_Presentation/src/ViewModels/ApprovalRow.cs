/*
 * Holds one row of an approval list: master record fields, voucher fields, audit fields, rejection
 * details and a selection flag. Only IsSelected raises PropertyChanged. The other members are
 * plain auto-properties, so changing them after the row is bound does not refresh the UI. They are
 * meant to be filled in before the row is shown.
 */
using Controller.Helpers;
using Controller.Services;
using Domain.Constants;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.Views;
using System.Windows;

namespace Presentation.ViewModels
{
    public class ApprovalRow : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the call inside IsSelected
        /// raises the event for "IsSelected".
        /// </summary>
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string p = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(p));

        private bool _isSelected;
        public int MasterCode { get; set; }
        public int MasterTypeInt { get; set; }
        public string MasterName { get; set; }
        public string MasterType { get; set; }

        public int VchCode { get; set; }
        public int VchTypeInt { get; set; }
        public int VchSeriesCode { get; set; }
        public string VchDate { get; set; }
        public string VchType { get; set; }
        public string VchSeries { get; set; }
        public string VchNo { get; set; }
        public string Particulars { get; set; }
        public string Amount { get; set; }
        public string ShortNarration { get; set; }

        public string AddedBy { get; set; }
        public string AdditionTime { get; set; }
        public string ModifiedBy { get; set; }
        public string ModificationTime { get; set; }

        /// <summary>
        /// Rows count as parent rows unless a caller sets this to false.
        /// </summary>
        public bool IsParent { get; set; } = true;
        public bool IsAdditionalDetail { get; set; }

        public string RejectedBy { get; set; }
        public string RejectionDateTime { get; set; }
        public string RejectionReason { get; set; }
        public bool IsRejected { get; set; }
        public bool HighlightRejected { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            // Notifies on every assignment, even when the value is unchanged, so a binding that
            // writes the same value back still triggers listeners.
            set { _isSelected = value; onPropertyChanged(); }
        }
    }
}
