/*
 * Carries bank reconciliation references into the next financial year through a single late-bound
 * call. The constructor shows the from and to year ranges. These come from CompSettings.CurFY
 * directly or, when DateType is 2, from the date that ConvertDateRoman2Nepali returns for it.
 * ProceedCommand calls CarryAccBRSRefsInNextYear on BusyObj.cProcess, reads the message that call
 * writes back into its by-reference argument, shows it in a popup and invokes CloseAction.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using Presentation.Commands;
using Controller.BusyObjects;
using Controller.Constants;
using Presentation.Services;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmCarryPendingBankEntriesViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Public properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Invoked after the result popup; when the host leaves it null the view stays open.
        /// </summary>
        public Action CloseAction { get; set; }

        private string _fromFinancialYear;
        public string FromFinancialYear
        {
            get => _fromFinancialYear;
            set { _fromFinancialYear = value; OnPropertyChanged(nameof(FromFinancialYear)); }
        }

        private string _toFinancialYear;
        public string ToFinancialYear
        {
            get => _toFinancialYear;
            set { _toFinancialYear = value; OnPropertyChanged(nameof(ToFinancialYear)); }
        }

        private string _statusText;
        public string StatusText
        {
            get => _statusText;
            set { _statusText = value; OnPropertyChanged(nameof(StatusText)); }
        }

        private bool _isStatusVisible;
        public bool IsStatusVisible
        {
            get => _isStatusVisible;
            set { _isStatusVisible = value; OnPropertyChanged(nameof(IsStatusVisible)); }
        }
        #endregion

        #region Commands
        public ICommand ProceedCommand { get; set; }
        #endregion

        public FrmCarryPendingBankEntriesViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Carry Bank Reconciliation Entries to Next F.Y.",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            if (CompSettings.DateType == 2)
            {
                // Only the Year of the converted date is used, and the second year of each range
                // keeps just its last two digits, so 2080 gives FromFinancialYear "2080-81" and
                // ToFinancialYear "2081-82".
                DateTime dt = (DateTime)BusyObj.cl.ConvertDateRoman2Nepali(CompSettings.CurFY, false, true);
                int curYear = dt.Year;
                FromFinancialYear = curYear.ToString() + "-" + (curYear + 1).ToString().Substring(2);
                ToFinancialYear = (curYear + 1).ToString() + "-" + (curYear + 2).ToString().Substring(2);
            }
            else
            {
                // Otherwise full four-digit years appear on both sides, e.g. 2024 gives
                // "2024-2025" and "2025-2026".
                int curYear = CompSettings.CurFY.Year;
                FromFinancialYear = curYear.ToString() + "-" + (curYear + 1).ToString();
                ToFinancialYear = (curYear + 1).ToString() + "-" + (curYear + 2).ToString();
            }

            StatusText = "";
            IsStatusVisible = false;

            initializeCommands();
        }

        private void initializeCommands()
        {
            ProceedCommand = new RelayCommand(proceedExecute);
        }

        private void proceedExecute(object obj)
        {
            string rslt = "";
            // No precondition is checked before the call; it runs every time the command executes.
            IsStatusVisible = true;
            StatusText = "Carrying Bank Reconciliation Entries in next F.Y. Please Wait !!!!!";
            Mouse.OverrideCursor = Cursors.Wait;

            try
            {
                object objExecute = BusyObj.cProcess;
                // There is one by-reference slot. parms starts as an empty string, the text
                // CarryAccBRSRefsInNextYear assigns to it is what the popup shows, and a null
                // written back becomes an empty message.
                ParameterModifier pm = new ParameterModifier(1);
                pm[0] = true;
                ParameterModifier[] pr = new ParameterModifier[] { pm };

                object[] parms = new object[] { "" };
                objExecute.GetType().InvokeMember("CarryAccBRSRefsInNextYear", BindingFlags.InvokeMethod, null, objExecute, parms, pr, null, null);
                rslt = parms[0] != null ? parms[0].ToString() : "";
            }
            finally
            {
                // These are reset even if the call throws; the exception then skips the popup and
                // CloseAction.
                Mouse.OverrideCursor = null;
                IsStatusVisible = false;
            }

            PopupService.Instance.ShowInfo("Carry Bank Reconciliation entries !!", rslt);
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Goes back through the app's NavigationService singleton; with no instance or no back
        /// history nothing happens.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            var nav = NavigationService.Instance;
            if (nav != null && nav.CanGoBack)
                nav.GoBack();
        }
    }
}
