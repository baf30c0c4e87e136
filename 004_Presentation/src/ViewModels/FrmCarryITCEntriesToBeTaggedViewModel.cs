/*
 * Carries pending ITC voucher entries from the current financial year into the next one, but only
 * when CompSettings.ApplicableGSTIndia is set. The constructor builds the header menu and shows
 * the from and to year ranges. ProceedCommand runs proceedExecute, which first asks
 * ITCPendingService for the pending vouchers and a flag saying whether they can be carried. Only
 * if they can does it switch BusyObj.fi1 to the next year's database, regroup and update the
 * entries there, and then put the saved database back in a finally block. The result text is shown
 * in a popup and CloseAction is invoked afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Presentation.Commands;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.Services;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmCarryITCEntriesToBeTaggedViewModel : INotifyPropertyChanged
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
        /// Set by the host of the view; proceedExecute invokes it after the result popup, and when
        /// it is null the view simply stays open.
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

        public FrmCarryITCEntriesToBeTaggedViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Carry ITC Entries To Be Tagged",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // Both ranges come from the year part of CurFY alone, e.g. 2024 gives
            // FromFinancialYear "2024-2025" and ToFinancialYear "2025-2026".
            int curYear = CompSettings.CurFY.Year;
            FromFinancialYear = curYear.ToString() + "-" + (curYear + 1).ToString();
            ToFinancialYear = (curYear + 1).ToString() + "-" + (curYear + 2).ToString();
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
            // Year passed to ChangeDB as text: one more than CurFY's year, so 2024 makes it
            // "2025", the year that starts ToFinancialYear.
            int reqDifference = CompSettings.CurFY.Year + 1;
            string rslt = "";

            // When ApplicableGSTIndia is false the command does nothing at all: no status line, no
            // popup, and CloseAction is not called.
            if (CompSettings.ApplicableGSTIndia)
            {
                IsStatusVisible = true;
                StatusText = "Carrying Pending Entries in next F.Y. Please Wait !!!!!!";
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    ITCPendingService itc_svc = new ITCPendingService();
                    bool bln_chq;
                    // When bln_chq comes back false the database is never switched, and the popup
                    // carries the instruction about creating the missing masters instead of a
                    // success message.
                    List<GeneralDTO> itc_list = itc_svc.GetITCPendingVchDet(out bln_chq);

                    if (!bln_chq)
                    {
                        rslt = "Pending ITC entries can not be carried as some master(s) do not exist in next year. " +
                               "To create these master(s) first use 'Change Financial Year (New & Change Master)' " +
                               "before carrying pending ITC entries.";
                    }
                    else
                    {
                        object objExecute = BusyObj.fi1;
                        // Both ParameterModifier slots are true, so the late-bound call passes the
                        // two DispatchWrapper arguments by reference, and whatever SaveCurrentDB
                        // writes back replaces the entries of OrgDb.
                        ParameterModifier pm = new ParameterModifier(2);
                        pm[0] = true;
                        pm[1] = true;
                        ParameterModifier[] pr = new ParameterModifier[] { pm };

                        object[] OrgDb = new object[] { new DispatchWrapper(null), new DispatchWrapper(null) };

                        objExecute.GetType().InvokeMember("SaveCurrentDB", BindingFlags.InvokeMethod, null, objExecute, OrgDb, pr, null, null);

                        // These are held outside the inner try so the finally block can hand them
                        // back whether or not the carry succeeds.
                        object isolatedConnection = OrgDb[0];
                        object isolatedDictionary = OrgDb[1];

                        try
                        {
                            // From here until the finally, the calls run after the switch to the
                            // next year; GetITCPendingVchDet4CurYear receives the list read before
                            // the switch and returns it grouped by string key for
                            // UpdateITCPendingVchs.
                            BusyObj.fi1.ChangeDB(reqDifference.ToString());
                            Dictionary<string, List<GeneralDTO>> yearWish_Entries = itc_svc.GetITCPendingVchDet4CurYear(itc_list);
                            itc_svc.UpdateITCPendingVchs(yearWish_Entries);
                            // rslt is set only after the update returns, which is how the
                            // restore's catch below tells success from failure.
                            rslt = "Pending ITC Entries Carried successfully.";
                        }
                        finally
                        {
                            // The saved objects are wrapped again as IDispatch arguments, with
                            // null wrappers where nothing came back, and are passed with the same
                            // by-reference modifiers.
                            object[] RestoreDb = new object[]
                            {
                                isolatedConnection != null ? new DispatchWrapper(isolatedConnection) : new DispatchWrapper(null),
                                isolatedDictionary != null ? new DispatchWrapper(isolatedDictionary) : new DispatchWrapper(null)
                            };
                            // A failing restore is swallowed only when the carry itself failed, so
                            // it cannot hide that exception; otherwise it is rethrown.
                            try
                            { objExecute.GetType().InvokeMember("RestoreCurrentDB", BindingFlags.InvokeMethod, null, objExecute, RestoreDb, pr, null, null); }
                            catch { if (rslt.Length > 0) throw; }
                        }
                    }
                }
                finally
                {
                    // This runs even when an exception escapes, so the cursor and status line are
                    // reset; the popup and CloseAction below are then skipped because the
                    // exception keeps propagating.
                    Mouse.OverrideCursor = null;
                    IsStatusVisible = false;
                }

                PopupService.Instance.ShowInfo("Carry Pending ITC Entries !!", rslt);
                CloseAction?.Invoke();
            }
        }

        /// <summary>
        /// Goes back through the app's NavigationService singleton; with no instance or no back
        /// history the button does nothing.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            var nav = NavigationService.Instance;
            if (nav != null && nav.CanGoBack)
                nav.GoBack();
        }
    }
}
