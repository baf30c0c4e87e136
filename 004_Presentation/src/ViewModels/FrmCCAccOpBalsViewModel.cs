using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Account-wise opening balances of a cost centre (popup of the cost centre master). The view
    /// model of the view FrmCCAccOpBals: it holds the
    /// rows the page harvests from its grid, their total, and whether balances may change.
    /// </summary>
    public class FrmCCAccOpBalsViewModel : INotifyPropertyChanged
    {
        /// <summary>Rows the grid starts with; it grows when more rows are loaded.</summary>
        private const int DEFAULT_ROWS = 50;

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler RequestClose;

        private void onPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public FrmCCAccOpBalsViewModel()
        {
            CanChangeOpBal = CommonFnc.CanChangeOpBal(MasterConstants.CC_MAST, out string msg);
            CantChangeMsg = msg;
            MaxRowInGrid = resolveMaxRows(0);
            OkCommand = new RelayCommand(_ => ok());
        }

        /// <summary>Set by the page: copies its grid into Rows; false vetoes OK.</summary>
        public Func<bool> HarvestRows { get; set; }

        /// <summary>The cost centre's account-wise rows (the page fills and reads them).</summary>
        public List<CCOpBalDTO> Rows { get; } = new List<CCOpBalDTO>();

        public string CCName { get; private set; } = "";

        public int MaxRowInGrid { get; private set; }

        public bool CanChangeOpBal { get; }

        public string CantChangeMsg { get; }

        /// <summary>True once OK accepted the rows; false after Quit.</summary>
        public bool EntryDone { get; private set; }

        private double _total;
        /// <summary>Net of the rows (credit positive, debit negative).</summary>
        public double Total
        {
            get => _total;
            private set { _total = value; onPropertyChanged(); onPropertyChanged(nameof(TotalText)); }
        }

        public string TotalText => Math.Abs(Total).ToString("0.00") + (Total < 0 ? " Dr" : " Cr");

        public ICommand OkCommand { get; }

        /// <summary>Grid rows needed for this many data rows (never fewer than the default).</summary>
        public int resolveMaxRows(int dataRows) => Math.Max(DEFAULT_ROWS, dataRows + 1);

        public void SetData(string ccName, IEnumerable<CCOpBalDTO> existingRows)
        {
            CCName = ccName ?? "";
            Rows.Clear();
            if (existingRows != null) Rows.AddRange(existingRows.Where(r => r != null));
            MaxRowInGrid = resolveMaxRows(Rows.Count);
            EntryDone = false;
            UpdateTotal();
        }

        public List<CCOpBalDTO> GetData() => new List<CCOpBalDTO>(Rows);

        public void UpdateTotal() => Total = Rows.Sum(r => r?.CCOpBal ?? 0.0);

        private void ok()
        {
            if (HarvestRows != null && !HarvestRows()) return;
            UpdateTotal();
            EntryDone = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Leaves without taking the rows.</summary>
        public void Quit()
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
    }
}
