/*
 * The view model for a bulk-masters sync screen: it builds checkable lists of master types (two
 * "special" masters that can be limited to one group) and, on a head office, a list of branches
 * loaded from BranchService. Ticking a row flows back through syncSelectAllMasters or
 * syncSelectAllBranches into the Select All flags. Setting a Select All flag pushes its value down
 * to every row while suppressSelectAllSync is raised. OK validates the choice, resolves group and
 * branch names to codes and asks for confirmation. It then either writes the masters to branches
 * through DataSyncBulkMasterWriter in dependency order (head office) or re-queues them locally for
 * the next upload (branch office). Results are shown through PopupService, logged through the
 * late-bound BusyObj.os, and RequestClose asks the view to close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Windows.Input;
using Microsoft.CSharp.RuntimeBinder;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One row shown on the bulk-masters screen: a master type and its current live counts -
    /// plain records plus records queued for deletion, displayed as "77-223".
    /// </summary>
    public class SyncCountItem
    {
        public string Name { get; set; }
        public int Count { get; set; }
        public int TypeCode { get; set; }
        /// <summary>
        /// CountText and HasData only test DeletionCount &gt; 0, so a zero or negative value shows
        /// the plain count, e.g. Count 5 with DeletionCount 0 gives "5".
        /// </summary>
        public int DeletionCount { get; set; }

        /// <summary>The label as displayed: "77" or - with pending deletions - "77-223".</summary>
        public string CountText => DeletionCount > 0
            ? Count.ToString() + "-" + DeletionCount.ToString()
            : Count.ToString();

        /// <summary>True when this item should be visible - any plain records or deletions to show.</summary>
        public bool HasData => Count > 0 || DeletionCount > 0;
    }

    /// <summary>
    /// Holds the screen's selection state and runs the whole OK flow synchronously on the caller's
    /// thread, showing progress through the busy overlay.
    /// </summary>
    public class frmDataSyncBulkMastersViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Apply order for master-produced tables - producers written BEFORE their dependents,
        /// e.g. Account Groups before Accounts and Item Groups before Items.
        /// </summary>
        private static readonly int[] MASTER_SYNC_ORDER = new int[]
        {
            (int)EnumMasterType.Unit,
            (int)EnumMasterType.TDSCategory,
            (int)EnumMasterType.AccountGroup,
            (int)EnumMasterType.Salesman,
            (int)EnumMasterType.SaleType,
            (int)EnumMasterType.PurchaseType,
            (int)EnumMasterType.BillSundry,
            (int)EnumMasterType.BillRefGroup,
            (int)EnumMasterType.Account,
            (int)EnumMasterType.DiscStructureHeader,
            (int)EnumMasterType.MarkUpStructureHeader,
            (int)EnumMasterType.ItemGroup,
            (int)EnumMasterType.Item,
            (int)EnumMasterType.Scheme,
            (int)EnumMasterType.TaxCategory,
        };

        /// <summary>
        /// Shared by both Select All setters. Without it, setting SelectAllMasters to true would
        /// run syncSelectAllMasters after the first row was checked, see rows still unchecked, and
        /// write false back into the flag partway through the loop.
        /// </summary>
        private bool suppressSelectAllSync;
        /// <summary>
        /// Order matters here: the row collections must exist before their handlers are attached,
        /// and Branches must exist before loadBranches adds to it.
        /// </summary>
        public frmDataSyncBulkMastersViewModel()
        {
            // GroupMasterType is what ok uses to turn a typed GroupName into a code;
            // GroupInvalidMsg is the error shown when that lookup returns 0.
            SpecialMasters = new ObservableCollection<SpecialMasterItem>
            {
                new SpecialMasterItem { Name = "Account",
                    MasterType = (int)EnumMasterType.Account,
                    GroupMasterType = (int)EnumMasterType.AccountGroup, GroupRecType = (int)EnumRecentRecordsType.AccountGroup,
                    GroupInvalidMsg = "Please specify a valid Account group name." },
                new SpecialMasterItem { Name = "Item",
                    MasterType = (int)EnumMasterType.Item,
                    GroupMasterType = (int)EnumMasterType.ItemGroup, GroupRecType = (int)EnumRecentRecordsType.ItemGroup,
                    GroupInvalidMsg = "Please specify a valid Item Group name." }
            };
            // Only IsSelected changes recompute Select All; ScopeMode and GroupName changes on the
            // same item are ignored by this handler.
            foreach (var s in SpecialMasters)
                s.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(SpecialMasterItem.IsSelected)) syncSelectAllMasters(); };

            // Display order here differs from MASTER_SYNC_ORDER; the head-office push re-sorts the
            // selection, so reordering this list does not change write order.
            MasterItems = new ObservableCollection<MasterCheckItem>
            {
                new MasterCheckItem { Name = "Account Group",     MasterType = (int)EnumMasterType.AccountGroup },
                new MasterCheckItem { Name = "Item Group",        MasterType = (int)EnumMasterType.ItemGroup },
                new MasterCheckItem { Name = "Unit",              MasterType = (int)EnumMasterType.Unit },
                new MasterCheckItem { Name = "TDS Category",      MasterType = (int)EnumMasterType.TDSCategory },
                new MasterCheckItem { Name = "Salesman",          MasterType = (int)EnumMasterType.Salesman },
                new MasterCheckItem { Name = "Tax Category",      MasterType = (int)EnumMasterType.TaxCategory },
                new MasterCheckItem { Name = "Sale Type",         MasterType = (int)EnumMasterType.SaleType },
                new MasterCheckItem { Name = "Purchase Type",     MasterType = (int)EnumMasterType.PurchaseType },
                new MasterCheckItem { Name = "Bill Sundry",       MasterType = (int)EnumMasterType.BillSundry },
                new MasterCheckItem { Name = "Discount Structure", MasterType = (int)EnumMasterType.DiscStructureHeader },
                new MasterCheckItem { Name = "Mark Up Structure",  MasterType = (int)EnumMasterType.MarkUpStructureHeader },
                new MasterCheckItem { Name = "Bill Ref. Group",     MasterType = (int)EnumMasterType.BillRefGroup },
                new MasterCheckItem { Name = "Scheme",            MasterType = (int)EnumMasterType.Scheme }
            };
            foreach (var m in MasterItems)
                m.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(MasterCheckItem.IsChecked)) syncSelectAllMasters(); };
            // Stays empty on a branch office because loadBranches returns at once there.
            Branches = new ObservableCollection<SyncCheckItem>();
            loadBranches();

            OkCommand = new RelayCommand(ok, null);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Heading is read once and stored as a string, so the title does not follow
                    // later changes to the sync settings.
                    TitleText = Heading,
                    UsedForListing = false,
                    ShowStarButton = false, StarSource = null,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(quit, null),
                }
            };
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Raised by quit and from the success popups' callbacks; the view model never closes a
        /// window itself.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>True when this company is a Head Office for data sync to branches.</summary>
        public bool IsHeadOffice => CompSettings.EnableDataSyncToBO;
        /// <summary>True when this company is a Branch Office for data sync to Head Office.</summary>
        public bool IsBranchOffice => CompSettings.EnableDataSyncToHO;
        /// <summary>True when this company has data sync to branch offices or head office enabled (as applicable).</summary>
        public bool IsSyncConfigured => IsHeadOffice || IsBranchOffice;

        /// <summary>
        /// Only a head office picks target branches, matching the IsHeadOffice checks in
        /// loadBranches and ok.
        /// </summary>
        public bool IsBranchPanelEnabled => IsHeadOffice;

        /// <summary>
        /// When both sync flags are set, the head-office heading wins, the same precedence ok uses
        /// to choose between pushing and re-queueing.
        /// </summary>
        public string Heading =>
            IsHeadOffice ? "Send Bulk Masters To Branch Offices" :
            IsBranchOffice ? "Send Bulk Masters To Head Office" : "Send Bulk Masters";

        public ObservableCollection<SpecialMasterItem> SpecialMasters { get; set; }
        public ObservableCollection<MasterCheckItem> MasterItems { get; set; }

        /// <summary>"Select All" over the master lists - checks every list item & every
        /// special master, or clears all of them (branches are not touched).</summary>
        private bool _selectAllMasters;
        public bool SelectAllMasters
        {
            get => _selectAllMasters;
            set
            {
                // Unlike SelectAllBranches there is no early return on an unchanged value, so
                // assigning the current value again still rewrites every row.
                _selectAllMasters = value;
                OnPropertyChanged(nameof(SelectAllMasters));
                suppressSelectAllSync = true;
                try
                {
                    foreach (var m in MasterItems) m.IsChecked = value;
                    // Clearing a special master also resets its ScopeMode to "All", which in turn
                    // clears its GroupName.
                    foreach (var s in SpecialMasters) s.IsSelected = value;
                }
                finally { suppressSelectAllSync = false; }
            }
        }

        /// <summary>Mirrors "All items checked" back into <see cref="SelectAllMasters"/> - keeps
        /// the checkbox honest when rows are toggled individually.</summary>
        private void syncSelectAllMasters()
        {
            if (suppressSelectAllSync) return;
            // Example: with both special masters and all 13 list items ticked, all is true;
            // unticking any single row makes it false.
            bool all = SpecialMasters.All(s => s.IsSelected) && MasterItems.All(m => m.IsChecked);
            if (_selectAllMasters == all) return;
            // The backing field is written instead of the property so that updating the checkbox
            // does not push a value back down onto every row.
            _selectAllMasters = all;
            OnPropertyChanged(nameof(SelectAllMasters));
        }

        public ObservableCollection<SyncCheckItem> Branches { get; }

        private bool _selectAllBranches;
        public bool SelectAllBranches
        {
            get => _selectAllBranches;
            set
            {
                // The equality check means re-assigning the same value neither raises a change nor
                // touches the rows.
                if (_selectAllBranches == value) return;
                _selectAllBranches = value;
                OnPropertyChanged(nameof(SelectAllBranches));
                suppressSelectAllSync = true;
                try { foreach (var b in Branches) b.IsChecked = value; }
                finally { suppressSelectAllSync = false; }
            }
        }

        /// <summary>Mirrors "All branches checked" back into <see cref="SelectAllBranches"/>.</summary>
        private void syncSelectAllBranches()
        {
            if (suppressSelectAllSync) return;
            // The Count check matters because All returns true for an empty list, which would
            // otherwise show "Select All" ticked with no branches.
            bool all = Branches.Count > 0 && Branches.All(b => b.IsChecked);
            if (_selectAllBranches == all) return;
            _selectAllBranches = all;
            OnPropertyChanged(nameof(SelectAllBranches));
        }

        private void loadBranches()
        {
            // Branch offices never list branches; their OK path does not use them.
            if (!IsHeadOffice) return;
            try
            {
                // Any failure in loading is swallowed by the catch below, leaving a partial or
                // empty list. An empty list later stops OK with the "select at least one branch"
                // warning.
                var list = new BranchService().getBranchList();
                foreach (var br in list)
                {
                    if (br == null) continue;
                    // Only entries whose B5 is true and whose name is not blank become rows; null
                    // entries are skipped.
                    if (br.B5 == true && !string.IsNullOrWhiteSpace(br.Name))
                    {
                        // Only the name is kept; ok turns it into a branch code when OK is
                        // pressed.
                        var item = new SyncCheckItem { Name = br.Name };
                        item.PropertyChanged += (_, e) => { if (e.PropertyName == nameof(SyncCheckItem.IsChecked)) syncSelectAllBranches(); };
                        Branches.Add(item);
                    }
                        
                }
            }
            catch (Exception) { }
        }

        public ICommand OkCommand { get; }

        /// <summary>
        /// Checks run in this order: sync enabled, at least one master, valid groups, at least one
        /// branch (head office only), then user confirmation. Any failure returns before anything
        /// is written.
        /// </summary>
        private void ok(object parameter)
        {
            if (!IsSyncConfigured)
            {
                PopupService.Instance.ShowWarning(
                    "Can't Proceed !", "Data synchronization is not enabled for this company.");
                return;
            }
            if (!validateData()) return;

            var selections = new List<(int masterType, long grpCode)>();
            foreach (var fs in SpecialMasters)
            {
                if (!fs.IsSelected) continue;
                // A group code of 0 means "whole master". In Group scope the name must resolve to
                // a non-zero code; otherwise the first failing row shows its own message and the
                // whole OK is abandoned.
                long grpCode = 0;
                if (fs.IsGroup)
                {
                    grpCode = MasterHelper.masterName2CodeIfExist(fs.GroupName, fs.GroupMasterType);
                    if (grpCode == 0)
                    {
                        PopupService.Instance.ShowError("Invalid Data !!", fs.GroupInvalidMsg, null);
                        return;
                    }
                }
                // Special masters go in first, but on the head-office path pushMastersToBranches
                // re-sorts everything by MASTER_SYNC_ORDER.
                selections.Add((fs.MasterType, grpCode));
            }
            foreach (var fi in MasterItems)
                if (fi.IsChecked) selections.Add((fi.MasterType, 0));

            // Stays null on a branch office; it is only passed on when IsHeadOffice is true, where
            // it is always filled.
            List<SyncBranchRef> branchCodes = null;
            if (IsHeadOffice)
            {
                // Each ticked branch name is looked up as a BranchCompany master to get the code
                // sent to the writer; the name is kept for rights prompts.
                branchCodes = Branches.Where(b => b.IsChecked).Select(b => new SyncBranchRef
                {
                    Code = MasterHelper.MasterName2CodeIfExist(b.Name, (int)EnumMasterType.BranchCompany),
                    Name = b.Name
                }).ToList();
                if (branchCodes.Count < 1)
                {
                    PopupService.Instance.ShowWarning(
                        "Can't Proceed !", "Please select at least one branch for synchronization.");
                    return;
                }
            }

            if (!PopupService.Instance.AskYesNo(
                "Bulk Synchronization process is going to start. Do you wish to continue ?",
                "Start Data Sync ?"))
            {
                // Declining the confirmation still shows a warning, so the user gets feedback that
                // nothing was sent.
                PopupService.Instance.ShowWarning("Could not Sync Data !", "Data Sync stopped by user.");
                return;
            }

            if (IsHeadOffice) pushMastersToBranches(selections, branchCodes);
            else reQueueMastersToHO(selections);
        }

        /// <summary>At least one master (list item or special master) must be selected.</summary>
        private bool validateData()
        {
            // Passes when either list has a tick, e.g. only "Item" selected among the special
            // masters is enough.
            if (!MasterItems.Any(m => m.IsChecked) && !SpecialMasters.Any(s => s.IsSelected))
            {
                PopupService.Instance.ShowWarning(
                    "Can't Proceed !", "Please select at least one master for synchronization.");
                return false;
            }
            return true;
        }

        /// <summary>From a branch: re-queue the selected masters in this branch's local tables so
        /// the next "Exchange Data with Head Office" upload sends them (even though no new rows
        /// were created) - the operator still has to run that utility to complete the transfer.
        /// </summary>
        private void reQueueMastersToHO(List<(int masterType, long grpCode)> selections)
        {
            PopupService.Instance.ShowBusyOverlay("Marking masters for synchronization. Please wait...");
            // Lets the overlay paint before the blocking ReQueueMasters call.
            ComEventSink.DoEvents();
            int queued;
            try
            {
                // The returned count is what goes into the user log.
                queued = new BulkUpdationToHOService().ReQueueMasters(selections);
            }
            catch (Exception e)
            {
                // The error path returns before the user log and the success message, so a failed
                // re-queue leaves no log entry.
                PopupService.Instance.HideBusyOverlay();
                PopupService.Instance.ShowError("Could not Sync Data !",
                    "Bulk master synchronization failed: " + e.Message);
                return;
            }
            finally { PopupService.Instance.HideBusyOverlay(); }

            writeUserLog(queued);
            // The window closes only after the user dismisses the success popup.
            PopupService.Instance.ShowSuccess("Data Sync !!",
                "Masters as selected above are now ready to be synchronized. Please Go to Data Export/Import " +
                "-> Exchange Data with Head Office and run the utility to complete the process.",
                () => RequestClose?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>The actual push: check rights first, then write in dependency order, with
        /// progress shown on the busy overlay.
        /// </summary>
        private void pushMastersToBranches(List<(int masterType, long grpCode)> selections,
            List<SyncBranchRef> branchCodes)
        {
            // Each selection gains a display name and is sorted by its MASTER_SYNC_ORDER position.
            // Example: Item (12), Account Group (2) and Account (8) are written as Account Group,
            // Account, Item, so producers reach each branch before their dependents.
            var ordered = selections
                .Select(s => new BulkMasterSelection { MasterType = s.masterType, GrpCode = (int)s.grpCode, Name = masterTypeName(s.masterType) })
                .OrderBy(s => syncOrderIndex(s.MasterType))
                .ToList();

            var writer = new DataSyncBulkMasterWriter();
            // Rights are checked before the overlay appears, so any Cancel leaves nothing written.
            if (!confirmRightsGaps(writer, ordered, branchCodes)) return;

            PopupService.Instance.ShowBusyOverlay("Synchronizing masters. Please wait...");
            BulkMasterWriteResult result;
            try
            {
                // Only branch codes go to the writer; progress reports from it update the overlay
                // text through busyProgress.
                result = writer.WriteMastersToBranches(ordered, branchCodes.Select(b => b.Code).ToList(), busyProgress());
            }
            catch (Exception e)
            {
                PopupService.Instance.HideBusyOverlay();
                PopupService.Instance.ShowError("Could not Sync Data !",
                    "Bulk master synchronization failed: " + e.Message);
                return;
            }
            finally { PopupService.Instance.HideBusyOverlay(); }

            // A result that comes back without throwing can still fail; its ErrMsg is shown and no
            // user log is written.
            if (!result.Success)
            {
                PopupService.Instance.ShowError("Could not Sync Data !",
                    "Bulk master synchronization failed: " + result.ErrMsg);
                return;
            }
            writeUserLog(result.MastersResolved);

            string msg = string.Format("{0} masters have been queued successfully.", result.MastersResolved)
                + "\n\nNext Step:"
                + "\n\nUsers at the respective Branch Offices must run Exchange Data with Head Office to receive these updates.";
            // If the user opens the log file, the window stays open; if there is no log, they
            // decline, or opening fails, the window closes.
            PopupService.Instance.ShowSuccess("Data Sync !!", msg,
                () => { if (!askOpenLog(result.LogFilePath, "Bulk master synchronization"))   // then exit
                    RequestClose?.Invoke(this, EventArgs.Empty); });
        }

        /// <summary>The standard "do you want to open the log?" prompt. Returns true only when
        /// the file was actually opened.
        /// </summary>
        internal static bool askOpenLog(string logFilePath, string what)
        {
            // With no path or a missing file there is no prompt at all and the caller treats it as
            // not opened.
            if (string.IsNullOrEmpty(logFilePath) || !System.IO.File.Exists(logFilePath)) return false;
            if (!PopupService.Instance.AskYesNo(
                    what + " has been written in '" + System.IO.Path.GetFileName(logFilePath) + "'. Do you want to open this file ?",
                    "Bulk Master Synchronization Log !"))
                return false;
            // Any failure to start the file is swallowed and reported as not opened.
            try { Process.Start(logFilePath); return true; }
            catch { return false; }   // log is a nicety
        }

        private bool confirmRightsGaps(DataSyncBulkMasterWriter writer, List<BulkMasterSelection> ordered,
            List<SyncBranchRef> branches)
        {
            int pairs;
            // Each reported gap gets its own prompt, so several masters across several branches
            // can mean several dialogs in a row.
            foreach (var gap in writer.FindRightsGaps(ordered, branches, out pairs))
            {
                int what = PopupService.Instance.GetOption2(
                    "You do not have right to add or modify " + masterTypeName(gap.MasterType) +
                    " in BO (" + gap.BranchName + ") .Do you wish to continue ?",
                    "Skip", "Cancel", "Can't send Masters !", false);
                // Option 1 (Skip) moves on to the next gap; anything else, including Cancel,
                // aborts the whole push.
                if (what != 1) return false;
            }
            // If the writer reports zero pairs, the push stops here without any message.
            return pairs > 0;
        }

        /// <summary>Progress sink for the writer - each report updates the busy overlay's
        /// status text.
        /// </summary>
        private static IProgress<BulkSyncProgress> busyProgress()
        {
            // SimpleProgress runs the delegate at once on the thread that calls Report, unlike
            // Progress<T>, which posts to a captured context. The overlay update and DoEvents
            // therefore happen inside the writer's call.
            return new SimpleProgress(p =>
            {
                PopupService.Instance.ShowBusyOverlay("Synchronizing masters. Please wait...", p.Message ?? "");
                ComEventSink.DoEvents();   // pump a frame so the text updates during chunked work
            });
        }

        /// <summary>
        /// Looks in the special masters first, then the list items, and falls back to the number as
        /// text, e.g. an unknown type 42 becomes "42".
        /// </summary>
        private string masterTypeName(int masterType)
        {
            return SpecialMasters.FirstOrDefault(s => s.MasterType == masterType)?.Name
                ?? MasterItems.FirstOrDefault(m => m.MasterType == masterType)?.Name
                ?? masterType.ToString();
        }

        private static int syncOrderIndex(int masterType)
        {
            // Example: AccountGroup is at index 2 and Item at index 12, so Account Groups sort
            // first.
            int i = Array.IndexOf(MASTER_SYNC_ORDER, masterType);
            return i < 0 ? int.MaxValue : i;   // any type not listed goes last
        }

        /// <summary>
        /// The call is late-bound through dynamic. A missing member or any other failure is
        /// swallowed, so logging can never stop a finished sync from being reported.
        /// </summary>
        private static void writeUserLog(int count)
        {
            try
            {
                dynamic bo = Controller.BusyObjects.BusyObj.os;
                bo.SaveDataImportExportUserLog("M10-11-06-01", "", 1, "Bulk Masters - " + count.ToString() + " type(s) synchronized");
            }
            catch { }
        }

        /// <summary>Signals the bulk-masters window to close.
        /// </summary>
        private void quit(object parameter)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller in this class passes nameof explicitly, so the CallerMemberName default is
        /// not relied on.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Minimal IProgress that forwards each report to a delegate.
        /// </summary>
        private sealed class SimpleProgress : IProgress<BulkSyncProgress>
        {
            /// <summary>
            /// Keeps the delegate given at construction; Report does nothing else, so a throwing
            /// delegate throws into the writer.
            /// </summary>
            private readonly Action<BulkSyncProgress> _report;
            public SimpleProgress(Action<BulkSyncProgress> report) { _report = report; }
            public void Report(BulkSyncProgress value) => _report(value);
        }
    }

    /// <summary>
    /// A special-master row: a tick, a scope of "All" or "Group", and a group name that is only
    /// meaningful in Group scope.
    /// </summary>
    public class SpecialMasterItem : INotifyPropertyChanged
    {
        private bool _isSelected;
        private string _groupName;

        public string Name { get; set; }
        public int MasterType { get; set; }
        public int GroupMasterType { get; set; }
        public int GroupRecType { get; set; }
        public string GroupInvalidMsg { get; set; }

        /// <summary>The leading checkbox - only ticked rows participate in the push.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // No equality check, so every assignment raises IsSelected and reaches the Select
                // All handler attached in the view model's constructor.
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // Chain: unticking sets ScopeMode to "All", whose setter then clears GroupName, so
                // a row cannot be unticked and keep a stale group.
                if (!value) ScopeMode = "All";   // unticking resets the scope
            }
        }

        private string _scopeMode = "All";
        /// <summary>
        /// These are the only two values the setter's IsGroup test tells apart; any other string
        /// counts as not Group.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> ScopeOptions { get; } = new[] { "All", "Group" };

        public string ScopeMode
        {
            get => _scopeMode;
            set
            {
                _scopeMode = value;
                OnPropertyChanged(nameof(ScopeMode));
                // IsGroup is computed from _scopeMode, so its change must be raised here for
                // bindings to refresh.
                OnPropertyChanged(nameof(IsGroup));
                if (!IsGroup) GroupName = null;   // leaving Group clears the prefilled group
            }
        }

        /// <summary>
        /// Case is ignored, so "group" or "GROUP" also selects group scope in ok.
        /// </summary>
        public bool IsGroup => string.Equals(_scopeMode, "Group", StringComparison.OrdinalIgnoreCase);

        /// <summary>Group name resolved to its code on OK - GroupInvalidMsg on failure.</summary>
        public string GroupName
        {
            get => _groupName;
            set { _groupName = value; OnPropertyChanged(nameof(GroupName)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A plain master row. It has no equality check, so each assignment, including from
    /// SelectAllMasters, raises IsChecked.
    /// </summary>
    public class MasterCheckItem : INotifyPropertyChanged
    {
        private bool _isChecked;
        public string Name { get; set; }
        public int MasterType { get; set; }
        public bool IsChecked
        {
            get => _isChecked;
            set { _isChecked = value; OnPropertyChanged(nameof(IsChecked)); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A branch row. The equality check below means SelectAllBranches only raises events for rows
    /// whose value really changes.
    /// </summary>
    public class SyncCheckItem : INotifyPropertyChanged
    {
        private bool isChecked;

        public string Name { get; set; }
        /// <summary>
        /// MasterType is never set for branch rows built in loadBranches.
        /// </summary>
        public int MasterType { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                onPropertyChanged(nameof(IsChecked));
            }
        }
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
                                            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
    }
}
