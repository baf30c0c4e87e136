/*
 * Drives a configuration-mismatch dialog in two modes: data sync, built from the head-office DTO,
 * a mismatch list and a sensitivity flag, and import, built by the parameterless constructor and
 * then configured by SetData with fix and recheck delegates. The match command applies fixes,
 * rechecks, redraws ConfigurationItems and warns when the rows did not change. OK rechecks and
 * closes on success, and quit or the top-bar back arrow closes without success. Closing always
 * works by setting EntryDone and then raising RequestClose, so the view reads the outcome inside
 * its handler.
 */
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Interfaces;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class CheckConfigViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Set only by the data-sync constructor; every command checks this flag first to choose
        /// its data-sync or import branch.
        /// </summary>
        private readonly bool _dataSyncMode;
        private readonly HOCompConfigDTO _ho;
        private readonly bool _sensitive;

        /// <summary>
        /// Data-sync delegates; when _recheck is null, runDataSyncRecheck falls back to the service
        /// checks.
        /// </summary>
        private readonly Func<ConfigMatchResultDTO> _recheck;
        private readonly Action _matchMastConfig;
        /// <summary>
        /// Import-mode delegates, filled only by SetData; while they are null the match and OK
        /// commands stay disabled.
        /// </summary>
        private Func<string> applyFix;
        private Func<List<string>> recheck;

        private bool _isPopupOpen;
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The view is expected to close the window on this event; EntryDone is always assigned
        /// just before it is raised.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// True only when OK finds nothing left to fix; error closes and quit set it false.
        /// </summary>
        public bool EntryDone { get; private set; }


        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public bool IsPopupOpen
        {
            get { return _isPopupOpen; }
            private set { _isPopupOpen = value; OnPropertyChanged(nameof(IsPopupOpen)); }
        }

        private Page _currentPopupPage;
        public Page CurrentPopupPage
        {
            get { return _currentPopupPage; }
            private set { _currentPopupPage = value; OnPropertyChanged(nameof(CurrentPopupPage)); }
        }


        /// <summary>
        /// The page is assigned before the popup opens, so anything reacting to IsPopupOpen already
        /// sees the new content.
        /// </summary>
        public void OpenPopup(Page page)
        {
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        /// <summary>
        /// Closing also sets the flag that consumeNestedPopupClosed reports.
        /// </summary>
        public void ClosePopup()
        {
            IsPopupOpen = false;
            CurrentPopupPage = null;
            _nestedPopupClosed = true;
        }

        private bool _nestedPopupClosed;
        /// <summary>
        /// Read-and-reset: the first call after ClosePopup returns true, and later calls return
        /// false until the next close.
        /// </summary>
        public bool consumeNestedPopupClosed()
        {
            bool v = _nestedPopupClosed;
            _nestedPopupClosed = false;
            return v;
        }


        private string caption = "Configuration Match between Source and Target Companies.";
        public string Caption { get { return caption; } set { caption = value; OnPropertyChanged(nameof(Caption)); } }


        private string infoText = "Following configurations needs to be matched in Source and Target Company. Otherwise data won't be imported.";
        public string InfoText { get { return infoText; } set { infoText = value; OnPropertyChanged(nameof(InfoText)); } }


        private string groupLabel = "Company Configuration";
        public string GroupLabel { get { return groupLabel; } set { groupLabel = value; OnPropertyChanged(nameof(GroupLabel)); } }


        private string matchButtonText = "Match Company Configuration";
        public string MatchButtonText { get { return matchButtonText; } set { matchButtonText = value; OnPropertyChanged(nameof(MatchButtonText)); } }

        /// <summary>
        /// Constant true, so the match button is always shown; whether it is enabled depends on
        /// canMatchConfig.
        /// </summary>
        public bool MatchButtonVisible { get { return true; } }

        public ICommand MatchConfigCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand QuitCommand { get; }


        public ObservableCollection<string> ConfigurationItems { get; set; } = new ObservableCollection<string>();

        /// <summary>
        /// Shown as the only row when nothing is mismatched; SetData can replace it for import
        /// mode.
        /// </summary>
        private string matchedText =
            "ALL CONFIGURATIONS MATCHED.";

        /// <summary>
        /// Commands are built here so both constructors share them; Quit can always execute, while
        /// match and OK are gated by mode-dependent checks.
        /// </summary>
        public CheckConfigViewModel()
        {
            MatchConfigCommand = new RelayCommand(_ => matchConfig(), _ => canMatchConfig());
            OkCommand = new RelayCommand(_ => ok(), _ => canOk());
            QuitCommand = new RelayCommand(_ => quit(), _ => true);
            initializeTopMenu("Configuration Match between Source and Target Companies");
        }

        /// <summary>
        /// Chaining to this() builds the commands and a default top bar first; the top bar is then
        /// rebuilt with the branch/head office title.
        /// </summary>
        public CheckConfigViewModel(HOCompConfigDTO ho, List<string> mismatches, bool sensitive, Func<ConfigMatchResultDTO> recheck = null, Action matchMastConfig = null) : this()
        {
            _dataSyncMode = true;
            _ho = ho;
            _sensitive = sensitive;
            _recheck = recheck;
            _matchMastConfig = matchMastConfig;

            // The sensitive flag picks wording: sensitive mismatches block the sync, non-sensitive
            // ones are only recommended fixes.
            InfoText = sensitive
                ? "Following configurations needs to be matched in Branch Office and Head Office. Otherwise data won't be synced."
                : "It's recommended that the following configurations needs to be matched in Branch Office and Head Office. Otherwise you may encounter errors during or after data sync..";

            Caption = (sensitive ? "Checking Sensitive Configuration for" : "Checking Non Sensitive Configuration for") + "  Branch Office And Head Office companies.";
            GroupLabel = "Company Configuration";
            MatchButtonText = "Match Company Configuration";

            initializeTopMenu("Configuration Match between Branch Office and Head Office");
            // A null or empty mismatch list shows the centred matched text instead of an empty
            // list.
            renderList(mismatches);
        }
        /// <summary>
        /// Import-mode setup. The title goes both to the first top-bar entry and to Caption, and
        /// items pass through setItems, which does not substitute the matched text, so an empty
        /// sequence leaves the list empty.
        /// </summary>
        public void SetData(string title, string infoText, string matchButtonText, string groupLabel, string matchedText, IEnumerable<string> items, Func<string> applyFix, Func<List<string>> recheck)
        {
            // Update title in top bar
            if (TopMenu != null && TopMenu.Count > 0)
            {
                TopMenu[0].TitleText = title;
            }
            Caption = title;
            InfoText = infoText;
            MatchButtonText = matchButtonText;
            GroupLabel = groupLabel;
            this.matchedText = matchedText;
            this.applyFix = applyFix;
            this.recheck = recheck;
            setItems(items);
        }

        /// <summary>
        /// Replaces TopMenu with a new collection holding one non-listing entry whose back arrow
        /// runs quit.
        /// </summary>
        private void initializeTopMenu(string title)
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = title,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(_ => quit(), _ => true),
                }
            };
        }

        /// <summary>
        /// Import-mode list fill: clears, then copies items in order; null leaves the list empty.
        /// </summary>
        private void setItems(IEnumerable<string> items)
        {
            ConfigurationItems.Clear();

            if (items == null) return;

            foreach (var r in items)
            {
                ConfigurationItems.Add(r);
            }
        }


        /// <summary>Pushes the exact list into <see cref="ConfigurationItems"/>,
        /// or the centred matched text when the list is empty.</summary>
        private void renderList(List<string> lines)
        {
            ConfigurationItems.Clear();
            if (lines != null && lines.Count > 0)
            {
                foreach (var l in lines)
                    ConfigurationItems.Add(l);
            }
            else
            {
                // Called with width 65 and a space as the padding character.
                ConfigurationItems.Add(ConvertHelper.PadCentreWithChar(matchedText, 65, " "));
            }
            // Asks WPF to re-query CanExecute, so the match button follows the new
            // ConfigurationItems count in data-sync mode.
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Data sync: enabled while any row is shown. Import: enabled once SetData supplied a fix
        /// delegate.
        /// </summary>
        private bool canMatchConfig()
        {
            if (_dataSyncMode)
                return ConfigurationItems.Count > 0;

            return applyFix != null;
        }

        /// <summary>
        /// Data sync: OK is always available. Import: only after SetData supplied a recheck
        /// delegate.
        /// </summary>
        private bool canOk()
        {
            return _dataSyncMode || recheck != null;
        }


        private void matchConfig()
        {
            if (_dataSyncMode)
            {
                matchConfigDataSync();
                return;
            }

            // The wait cursor is cleared again before each popup, so the popup does not show it,
            // and the finally block clears it on every exit path.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // Snapshot of the rows before fixing, compared after the recheck to detect a fix
                // that changed nothing.
                List<string> oldRows = ConfigurationItems.ToList();

                // A non-blank return is an error message: it is shown, and the dialog closes once
                // the popup is dismissed.
                string err = applyFix();
                if (!string.IsNullOrWhiteSpace(err))
                {
                    Mouse.OverrideCursor = null;
                    showErrorThenClose("Can't Import Data !!", err);
                    return;
                }

                List<string> fresh = runImportRecheck();
                // An empty recheck shows matchedText as a single unpadded row, unlike renderList.
                setItems(fresh.Count == 0 ? new List<string> { matchedText } : fresh);

                // SequenceEqual is order-sensitive: rows ["A","B"] before and ["A","B"] after
                // trigger the warning, while ["B","A"] after would not. The dialog stays open.
                if (fresh.Count > 0 && fresh.SequenceEqual(oldRows))
                {
                    Mouse.OverrideCursor = null;
                    PopupService.Instance.ShowWarning("Configuration Not Updated", "The listed configuration(s) could not be updated automatically. Please set them manually in the target company as per the source company.");
                }
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }


        private void matchConfigDataSync()
        {
            try
            {
                List<string> oldRows = ConfigurationItems.ToList();

                // In sensitive mode a failed most-sensitive check aborts before any update runs
                // and closes the dialog after the error.
                if (_sensitive && !DataSyncConfigMatchService.CheckMostSensitive(_ho, out string metaErr, out _))
                {
                    showErrorThenClose("Can't Sync Data !!", metaErr);
                    return;
                }

                // ok is false when the update failed, and syncMsg may then explain why.
                bool ok = _sensitive ? DataSyncConfigMatchService.UpdateSensitive(_ho, out string syncMsg) : DataSyncConfigMatchService.UpdateNonSensitive(_ho, out syncMsg);

                // Runs only in sensitive mode, after the update, whether or not the update
                // succeeded.
                if (_sensitive)
                    _matchMastConfig?.Invoke();

                ConfigMatchResultDTO res = runDataSyncRecheck();

                // The update's own message is used only when the update failed and the recheck
                // produced no manual message of its own.
                if (!res.HasManualMsg && !ok && !string.IsNullOrWhiteSpace(syncMsg))
                    res.ManualMsg = syncMsg;

                // Rendered before any error popup, so the list already shows the latest rows
                // behind it.
                renderList(res.Lines);

                if (res.HasManualMsg)
                {
                    showErrorThenClose("Can't Import Data !!", res.ManualMsg);
                    return;
                }

                if (res.Lines.Count > 0 && res.Lines.SequenceEqual(oldRows))
                {
                    PopupService.Instance.ShowWarning("Configuration Not Updated", "The listed configuration(s) could not be updated in Branch Office as per Head Office. Please match them manually in Branch Office.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the services or delegates are shown in a popup, and the dialog
                // stays open.
                PopupService.Instance.ShowError("Error", ex.Message);
            }
        }


        /// <summary>Shows the error through <see cref="PopupService"/> and closes
        /// this window only after the user dismisses the popup.</summary>
        private void showErrorThenClose(string title, string message)
        {
            // EntryDone and RequestClose are deferred to the popup's close callback, so the window
            // stays until the user dismisses the message.
            PopupService.Instance.ShowError(title, message, onClose: () =>
            {
                EntryDone = false;
                RequestClose?.Invoke(this, EventArgs.Empty);
            });
        }

        private void ok()
        {
            if (_dataSyncMode)
            {
                // Non-sensitive mismatches are only recommendations, so OK closes as done without
                // rechecking.
                if (!_sensitive)
                {
                    EntryDone = true;
                    RequestClose?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // Sensitive mode requires a fresh recheck to report Matched before closing as
                // done.
                ConfigMatchResultDTO res = runDataSyncRecheck();
                if (res.Matched)
                {
                    EntryDone = true;
                    RequestClose?.Invoke(this, EventArgs.Empty);
                    return;
                }

                // On failure the list is redrawn; a manual message closes the dialog after its
                // popup, otherwise an error is shown and the dialog stays open.
                renderList(res.Lines);

                if (res.HasManualMsg)
                {
                    showErrorThenClose("Can't Proceed For Data Sync", res.ManualMsg);
                    return;
                }

                PopupService.Instance.ShowError("Can't Proceed For Data Sync", "Please first update configurations in Branch Office as per Head Office.");
                return;
            }

            // Import mode: an empty recheck closes as done; canOk keeps OK disabled while no
            // recheck delegate exists.
            List<string> rows = runImportRecheck();

            if (rows.Count == 0)
            {
                EntryDone = true;
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // The remaining rows replace the list and the warning leaves the dialog open for
            // another attempt.
            setItems(rows);
            PopupService.Instance.ShowWarning("Can't Import Data", "Please first update configurations in target company as per source configurations.");
        }


        /// <summary>Data-sync recheck: the caller's own check when given,
        /// otherwise the service check.</summary>
        private ConfigMatchResultDTO runDataSyncRecheck()
        {
            // A null result from the caller's delegate becomes a new default ConfigMatchResultDTO,
            // so callers never dereference null.
            if (_recheck != null)
                return _recheck() ?? new ConfigMatchResultDTO();

            List<string> rows = _sensitive ? DataSyncConfigMatchService.CheckSensitive(_ho) : DataSyncConfigMatchService.CheckNonSensitive(_ho);
            // Matched follows the row count: zero service rows means Matched is true.
            return new ConfigMatchResultDTO { Lines = rows, Matched = rows.Count == 0 };
        }
        /// <summary>Import-mode recheck through the caller's recheck delegate.</summary>
        private List<string> runImportRecheck()
        {
            // Without a delegate this returns an empty list, which OK would treat as fully
            // matched.
            return recheck != null ? recheck() : new List<string>();
        }
        /// <summary>
        /// Shared by QuitCommand and the top-bar back arrow; both close without success.
        /// </summary>
        private void quit()
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raised by each property setter with the property's name.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
