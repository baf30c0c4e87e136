using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the Amount Round-Off popup window.
    /// </summary>
    public class frmTDSRoundOffConfigViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// View-model for the amount round-off popup. It only holds values. Saving or quitting
        /// raises CloseRequested with a saved flag, and the host decides whether to copy the values
        /// back.
        /// </summary>
        private string _titleText;
        private bool   _isPopupMode;
        private bool   _roundOff;
        private string _basis;
        private bool   _tdsTcsAmt;
        private bool   _surchargeAmt;
        private bool   _cessAmt;
        private bool   _sheCessAmt;
        private bool   _sheCessEnabled;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Raised to signal the host whether the values were saved.</summary>
        public event EventHandler<bool> CloseRequested;

        /// <summary>Ordered list for the Basis drop-down.</summary>
        public ObservableCollection<string> BasisList { get; set; }

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        public frmTDSRoundOffConfigViewModel()
        {
            TitleText = "Amount Round Off";

            // Holds the display names the host converts with tdsRoundOffTypeName2Code. Basis must
            // match one of these exactly for the drop-down to show it as selected.
            BasisList = new ObservableCollection<string>
            {
                "Upper Limit",
                "Lower Limit",
                "Automatic"
            };

            SaveCommand = new RelayCommand(_ => save(), null);
            QuitCommand = new RelayCommand(_ => quit(), null);
        }

        // ── Title / mode ──────────────────────────────────────────────────────

        public string TitleText
        {
            get => _titleText;
            set { _titleText = value; onPropertyChanged(nameof(TitleText)); }
        }

        /// <summary>True when opened as a modal popup – shows the title bar.</summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            // Also notifies IsStandaloneMode, because that property is computed from this one and
            // has no setter of its own.
            set { _isPopupMode = value; onPropertyChanged(nameof(IsPopupMode)); onPropertyChanged(nameof(IsStandaloneMode)); }
        }

        public bool IsStandaloneMode => !IsPopupMode;

        // ── Round-off controls ────────────────────────────────────────────────

        /// <summary>Master switch – mirrors CompSettings.TDSRoundOffAmts.</summary>
        public bool RoundOff
        {
            get => _roundOff;
            // Notifies CessRowVisible too, since the row's visibility depends on this switch.
            set { _roundOff = value; onPropertyChanged(nameof(RoundOff)); onPropertyChanged(nameof(CessRowVisible)); }
        }

        public string Basis
        {
            get => _basis;
            set { _basis = value; onPropertyChanged(nameof(Basis)); }
        }

        public bool TDSTCSAmt
        {
            get => _tdsTcsAmt;
            set { _tdsTcsAmt = value; onPropertyChanged(nameof(TDSTCSAmt)); }
        }

        public bool SurchargeAmt
        {
            get => _surchargeAmt;
            set { _surchargeAmt = value; onPropertyChanged(nameof(SurchargeAmt)); }
        }

        public bool CessAmt
        {
            get => _cessAmt;
            set { _cessAmt = value; onPropertyChanged(nameof(CessAmt)); }
        }

        public bool SHECessAmt
        {
            get => _sheCessAmt;
            set { _sheCessAmt = value; onPropertyChanged(nameof(SHECessAmt)); }
        }

        /// <summary>True when EduSHECess is enabled in the parent form – controls row visibility.</summary>
        public bool SHECessEnabled
        {
            get => _sheCessEnabled;
            // Also notifies CessRowVisible, its other input. Without this the row would not update
            // when the parent's setting changes.
            set { _sheCessEnabled = value; onPropertyChanged(nameof(SHECessEnabled)); onPropertyChanged(nameof(CessRowVisible)); }
        }

        /// <summary>
        /// The SHE Cess row is visible only when the parent SHE Cess is enabled
        /// AND the top-level “Round Off” switch is active.
        /// </summary>
        public bool CessRowVisible => RoundOff && SHECessEnabled;

        // ── Commands ──────────────────────────────────────────────────────────

        private void save() { CloseRequested?.Invoke(this, true); }
        /// <summary>
        /// Quitting reports saved = false, so the host keeps its earlier values.
        /// </summary>
        private void quit() { CloseRequested?.Invoke(this, false); }

        // ── Public API for host ───────────────────────────────────────────────

        /// <summary>Allows the host dialog’s Close button to delegate here without a command.</summary>
        public void RequestClose(bool saved) { CloseRequested?.Invoke(this, saved); }

        protected void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
