using System;
using System.Collections.Generic;
using System.Windows;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class frmBulkAccViewModel
    {
        #region -------------------- Privates

        /// <summary>
        /// Holds the full unfiltered rows. Filtering rebuilds AccountList from it, and both share
        /// the same row objects, so edits made while filtered carry over.
        /// </summary>
        private List<BulkAccRow> _originalAccountList = new List<BulkAccRow>();
        private readonly ItemService _itemService = new ItemService();
        #endregion

        #region -------------------- Load

        /// <summary>
        /// Loads items synchronously and re-applies any active filter.
        /// </summary>
        public void loadItems()
        {
            var newRows = buildItemList();

            AccountList.Clear();
            foreach (var row in newRows)
                AccountList.Add(row);

            // Snapshot taken before filtering; otherwise a reload with an active filter would lose
            // the hidden rows for good.
            _originalAccountList = new List<BulkAccRow>(AccountList);

            // Re-apply any active filter after a fresh load.
            if (!CommonFnc.blankStr(FilterColumn))
                applyFilter();
        }
        #endregion

        #region -------------------- Overlay load (initial + refresh button)

        /// <summary>
        /// Loads items on a background thread while showing the loading overlay.
        /// Progress is reported through StartLoadingProgress / UpdateLoadingProgress /
        /// CompleteLoadingProgress.
        /// </summary>
        public void loadItemsWithOverlay()
        {
            // Reset here, because a cancel from a previous load would otherwise throw away this
            // load's results.
            _loadCancelled = false;
            IsLoadInProgress = true;

            LoadingMessage = "Loading items, please wait...";
            IsLoading = true;
            StartLoadingProgress?.Invoke(TimeSpan.FromSeconds(15));

            // The thread is STA, matching WPF's threading model, and a background thread so it
            // does not keep the process alive on exit. Every change to AccountList is marshalled
            // back through Dispatcher.Invoke because ObservableCollection has to be changed on its
            // owning thread.
            var bgThread = new System.Threading.Thread(() =>
            {
                try
                {
                    // buildItemList touches no WPF objects, so it can run here.
                    var items = buildItemList();

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Cleared on both paths, because cancelLoad may already have reset it.
                        IsLoadInProgress = false;
                        if (_loadCancelled)
                        {
                            // Cancel path: cancelLoad already hid the overlay.
                            CompleteLoadingProgress?.Invoke();
                            IsLoading = false;
                            return;
                        }

                        UpdateLoadingProgress?.Invoke(90);

                        AccountList.Clear();
                        foreach (var row in items)
                            AccountList.Add(row);

                        // Snapshot the full list, then re-apply any active filter.
                        _originalAccountList = new List<BulkAccRow>(AccountList);
                        if (!CommonFnc.blankStr(FilterColumn))
                            applyFilter();

                        CompleteLoadingProgress?.Invoke();
                        IsLoading = false;
                        RefreshGrid?.Invoke();
                    });
                }
                catch
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        IsLoadInProgress = false;
                        CompleteLoadingProgress?.Invoke();
                        IsLoading = false;
                    });
                }
            });
            bgThread.SetApartmentState(System.Threading.ApartmentState.STA);
            bgThread.IsBackground = true;
            bgThread.Start();
        }
        #endregion

        #region -------------------- Apply filter / remove row / clear filter

        /// <summary>
        /// Applies FilterColumn + FilterValue (display only - no Item Master field
        /// is touched). The grid source is rebuilt from _originalAccountList.
        /// </summary>
        private void applyFilter()
        {
            // Without RefreshGrid nothing is filtered, so AccountList stays as it is.
            if (RefreshGrid == null) return;

            AccountList.Clear();
            foreach (var row in _originalAccountList)
            {
                if (passesFilter(row))
                    AccountList.Add(row);
            }

            RefreshGrid();
        }

        private bool passesFilter(BulkAccRow row)
        {
            if (string.IsNullOrWhiteSpace(FilterColumn)) return true;

            string fieldValue = getRowFieldForFilter(row, FilterColumn);
            string wanted = FilterValue ?? "";
            // A blank filter value matches rows whose field is blank.
            if (string.IsNullOrWhiteSpace(wanted))
                return string.IsNullOrWhiteSpace(fieldValue);
            return (fieldValue ?? "").IndexOf(wanted, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static string getRowFieldForFilter(BulkAccRow row, string columnLabel)
        {
            switch (columnLabel)
            {
                case "Name": return row.Name ?? "";
                case "HSN Code": return row.HSNCode ?? "";
                case "Tax Category": return row.TaxCategory ?? "";
                default: return "";
            }
        }
        #endregion

        #region -------------------- Launch ItemList

        /// <summary>
        /// Actual loadItem logic (database pass). Safe to call from a background
        /// thread - no WPF control access here. The HSN as-of lookup is the heavy
        /// work, run once per item. Progress updates are posted to the UI dispatcher.
        /// </summary>
        private List<BulkAccRow> buildItemList()
        {
            var result = new List<BulkAccRow>();
            var repo = ServiceRegistry.Resolve<IMasterServiceRepository>();
            if (repo == null) return result;

            string range = (FilterItemRange ?? "").ToUpperInvariant();
            string groupName = FilterItemGroupName ?? "";
            string itemName = FilterItemName ?? "";

            List<string> itemNames;
            // GROUP resolves the group name to a code of type 5 and lists codes of type 6 under
            // it. If the group is unknown or the lookup throws, the list comes back empty rather
            // than falling back to ALL.
            if (range == "GROUP" && !System.String.IsNullOrWhiteSpace(groupName))
            {
                long grpCode = MasterHelper.masterName2CodeIfExist(groupName, MasterConstants.IGRP_MAST);
                itemNames = new List<string>();
                if (grpCode != 0)
                {
                    try
                    {
                        dynamic result0 = Controller.BusyObjects.BusyObj.os.GetAllMasterCode(
                            MasterConstants.ITEM_MAST, grpCode);
                        if (result0 != null)
                        {
                            foreach (var code in (System.Collections.IEnumerable)result0)
                            {
                                string nm = MasterHelper.masterCode2NameIfExist(System.Convert.ToInt64(code));
                                if (!System.String.IsNullOrEmpty(nm))
                                    itemNames.Add(nm);
                            }
                        }
                    }
                    catch { /* swallow - fall through with whatever we have */ }
                }
            }
            else if (range == "SELECTED" && !System.String.IsNullOrWhiteSpace(itemName))
            {
                itemNames = new List<string> { itemName };
            }
            else
            {
                itemNames = repo.getMasterList(MasterConstants.ITEM_MAST);
                if (itemNames == null) return result;
            }

            // parsedAsOfDate is only used to check the gate. The date is then parsed again into
            // parsedEffective, so both always hold the same value.
            bool asOfDate = _updateDateWiseHSN == "Y" && tryParseEffectiveDate(out DateTime parsedAsOfDate);
            DateTime parsedEffective = DateTime.MinValue;
            if (asOfDate) tryParseEffectiveDate(out parsedEffective);

            int total = itemNames.Count;
            int processed = 0;
            int lastReported = 10;
            foreach (var name in itemNames)
            {
                if (_loadCancelled) break;

                string hsn = "";
                string taxCat = "";
                // On failure the row is still added with blank values. Because its originals are
                // blank too, save only touches it if the user types something.
                try
                {
                    ItemDTO dto = _itemService.getItemByName(name);
                    if (dto != null)
                    {
                        hsn = dto.HSNCode ?? "";
                        taxCat = dto.TaxCategory ?? "";
                    }

                    if (asOfDate)
                    {
                        // HSN as of the effective date.
                        string hsnAtAsOf = _itemService.getItemHSNAsOfDate(name, parsedEffective);
                        // In date-wise mode a null as-of result overrides the master HSN with
                        // blank, even when the item has one.
                        hsn = hsnAtAsOf ?? "";
                    }
                }
                catch { /* keep blanks for this row and continue */ }

                result.Add(new BulkAccRow
                {
                    Name = name,
                    HSNCode = hsn,
                    TaxCategory = taxCat,
                    OriginalHSN = hsn,
                    OriginalTaxCategory = taxCat
                });

                processed++;
                if (total > 0)
                {
                    // The load phase covers 10 to 85 percent of the bar. An update is posted only
                    // after at least 10 points of progress; with 200 items, roughly every 27
                    // items. BeginInvoke keeps this thread from waiting on the UI.
                    int pct = 10 + (int)((processed * 75.0) / total);
                    if (pct >= lastReported + 10)
                    {
                        lastReported = pct;
                        int pctCopy = pct;
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => UpdateLoadingProgress?.Invoke(pctCopy)));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Removes a row by index.
        /// </summary>
        public void removeRow(int index)
        {
            // Removes the row from the view only. _originalAccountList still holds it, so clearing
            // or reapplying a filter brings it back.
            if (index < 0 || index >= AccountList.Count) return;
            AccountList.RemoveAt(index);
        }

        /// <summary>
        /// Clears FilterColumn + FilterValue and restores the full row list from
        /// the original snapshot.
        /// </summary>
        public void clearFilter()
        {
            // These are cleared before the RefreshGrid check, so the filter state is reset even if
            // the grid is not wired yet.
            FilterColumn = "";
            FilterValue = "";
            if (RefreshGrid == null) return;

            AccountList.Clear();
            foreach (var row in _originalAccountList)
                AccountList.Add(row);
            RefreshGrid();
        }
        #endregion

        #region -------------------- Effective Date commit

        /// <summary>
        /// Parses EffectiveDate into a DateTime using the dd-MM-yyyy format.
        /// Returns false when the string is blank or unparseable.
        /// </summary>
        private bool tryParseEffectiveDate(out DateTime parsed)
        {
            parsed = DateTime.MinValue;
            if (string.IsNullOrWhiteSpace(_effectiveDate)) return false;
            // Exact dd-MM-yyyy with InvariantCulture, so "05-04-2024" parses and "5-4-2024" does
            // not.
            return DateTime.TryParseExact(_effectiveDate, "dd-MM-yyyy",
                System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out parsed);
        }

        /// <summary>
        /// Called when the Effective Date entry is committed. Reloads the items so
        /// HSN reflects the new date, without touching DefaultHSN / DefaultTaxCategory.
        /// No-ops when the host hasn't attached RefreshGrid, when UpdateDateWiseHSN
        /// is not "Y", when AccountList is empty, or when the date is unparseable
        /// or unchanged.
        /// </summary>
        public void onEffectiveDateCommitted()
        {
            if (RefreshGrid == null) return;
            if (_updateDateWiseHSN != "Y") return;      // only HSN is date-aware; Tax Cat ignores date
            if (AccountList.Count == 0) return;
            // An unparseable date is ignored and _oldCommittedEffectiveDate is left as it was, so
            // committing a valid date later still reloads.
            if (!tryParseEffectiveDate(out DateTime _)) return;

            // HasChanged guard: only re-pull HSN when the date actually changed.
            if (_effectiveDate == _oldCommittedEffectiveDate) return;
            // Recorded before the load starts, so committing the same date again while the load
            // runs does not start a second load.
            _oldCommittedEffectiveDate = _effectiveDate;

            loadItemsWithOverlay();
        }
        #endregion
    }
}
