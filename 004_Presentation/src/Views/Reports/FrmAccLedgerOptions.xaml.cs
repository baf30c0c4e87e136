using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;
using CB = Presentation.Controls.QuaraNex;

namespace Presentation.Views.Reports
{
    public partial class FrmAccLedgerOptions : Page
    {
        private const string RANGE_ONE = "One Account";
        private const string RANGE_GROUP = "Group of Accounts";
        private const string RANGE_ALL = "All Accounts";
        /// <summary>
        /// This list sets the display order only; range numbers are mapped by text in
        /// rangeToName/nameToRange, not by list position.
        /// </summary>
        private static readonly List<string> RangeItems = new()
        {
            RANGE_ONE, RANGE_GROUP, RANGE_ALL
        };
        public event EventHandler<bool>? RequestClose;

        private CBrHelp1? _masterBrowse;
        private int _currentRange;
        /// <summary>
        /// AccRange stays 0 until confirm succeeds, because only confirm assigns it.
        /// </summary>
        public int AccRange { get; private set; }
        // name of the picked account/group;
        // string.Empty when AccRange is 3 (All Accounts)
        public string MasterName { get; private set; } = string.Empty;
        // master_code of the picked account/group; 0 when AccRange is 3 (All
        // Accounts)
        public long MasterCode { get; private set; }
        /// <summary>
        /// The Group range (2) maps to master type 1 and rec type 2, and every other range maps to
        /// 2 and 107. nameValidFor repeats this mapping, so the two must change together.
        /// </summary>
        public short MasterType => _currentRange == 2 ? (short)1 : (short)2;
        public int RecType => _currentRange == 2 ? 2 : 107;


        public FrmAccLedgerOptions(RepOptionsDTO? saved)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            ThemeManager.Attach(PopRangeCard);
            ThemeManager.Attach(PopMasterCard);

            // Account Range radio index (default One Account)
            _currentRange = saved != null && saved.AccRange > 0 ? saved.AccRange : 1;
            // A missing DTO, a zero value or a value outside 1..3 all fall back to One Account.
            if (_currentRange != 1 && _currentRange != 2 && _currentRange != 3)
                _currentRange = 1;

            BtnOk.MainCommand = new RelayCommand(_ => confirm());
            BtnOk.Focusable = true;
            PreviewKeyDown += FrmAccLedgerOptions_PreviewKeyDown;
            // The stored master name is validated against the range kind
            // (Account vs Account Group) once the controls are set up.
            Loaded += (s, e) => setupControls(saved?.MasterName1 ?? string.Empty);
        }

        private void setupControls(string savedName)
        {
            // ----- Account Range row -----
            TxtRange.BoxType = 4;
            // The longest item, "Group of Accounts", is 17 characters, so 20 fits every range
            // name.
            TxtRange.MaxChar = 20;
            TxtRange.MaxElmt = RangeItems.Count;
            LstRange.ItemsSource = RangeItems;
            TxtRange.UpdateListBox(LstRange);
            TxtRange.ShowListAtStartup = true;
            TxtRange.Text = rangeToName(_currentRange);
            TxtRange.EntryDone += (s, e) => onRangeCommitted();
            // Master Selection is built for the range and pre-filled with the stored name when valid.
            applyRange(_currentRange, savedName);
            focusEntryField();
        }
        private void focusEntryField()
        {
            // Focus is deferred to Input priority so it moves after the current key and layout
            // work has finished.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (_currentRange != 3)
                    TxtMaster.Focus();           // focus the Master Selection box
                else if (!BtnOk.MoveFocus(new TraversalRequest(FocusNavigationDirection.First)))
                    BtnOk.Focus();
            }), DispatcherPriority.Input);
        }


        /// <summary>
        /// (Re)creates the Master Selection browse for the current range and optionally pre-loads a stored account.
        /// </summary>
        private void applyRange(int range, string name)
        {
            _currentRange = range;
            bool showMaster = range != 3;                       // row 2 hidden on All Accounts
            MasterRow.Visibility = showMaster ? Visibility.Visible : Visibility.Collapsed;
            MasterDivider.Visibility = showMaster ? Visibility.Visible : Visibility.Collapsed;
            if (!showMaster) {
                // All Accounts - no master selection and no list to drive
                TxtMaster.Text = string.Empty;
                CB.CloseAllOpenLists();
                return;
            }

            LblMaster.Text = range == 2 ? "Select Account Group Name" : "Select Account";
            CB.CloseAllOpenLists();

            // dump the shared list first so the browse rebinds cleanly and doesn't carry the prior range's items over
            LstMaster.ItemsSource = null;
            LstMaster.Items.Clear();

            TxtMaster.BoxType = 5;
            TxtMaster.MaxElmt = 100;
            TxtMaster.ShowListAtStartup = true;
            TxtMaster.AutoResizeList = true;
            TxtMaster.MasterType = MasterType;
            TxtMaster.RecType = RecType;
            // A new browse is built on each call so its RecType follows the range that was just
            // applied.
            _masterBrowse = new CBrHelp1
            {
                MaxElmt = 100,
                ShowAllMasters = false,
                RecType = RecType
            };
            TxtMaster.UpdateBrowse(_masterBrowse, false);
            TxtMaster.UpdateListBox(LstMaster, PopMaster);
            TxtMaster.ResetFilterCache();
            // A stored name whose kind does not match the range leaves the box empty instead of
            // pre-filling a wrong entry.
            TxtMaster.Text = nameValidFor(range, name);
        }

        /// <summary>
        /// Returns the stored account name only when it exists as a master whose kind matches the active range; otherwise an empty string.
        /// </summary>
        private string nameValidFor(int range, string name)
        {
            if (CommonFnc.BlankStr(name)) return string.Empty;
            name = name.Trim();
            short wantType = range == 2 ? (short)1 : (short)2;
            // A code of 0 means no such master, and any exception from the lookup is treated the
            // same way.
            try { return MasterHelper.MasterName2CodeIfExist(name, wantType) != 0 ? name : string.Empty; }
            catch { return string.Empty; }
        }


        private void onRangeCommitted()
        {
            int newRange = nameToRange(TxtRange.Text);
            // Committing the same range again keeps the typed master name; a different range
            // clears the name and any error.
            if (newRange != _currentRange) {
                clearError();
                applyRange(newRange, string.Empty);      // rebuilds MasterBrowse + clears Master Selection
            }
            focusEntryField();
        }
        private static string rangeToName(int range)
        {
            // 1 = One Account  2 = Group of Accounts  3 = All Accounts
            if (range == 2) return RANGE_GROUP;
            if (range == 3) return RANGE_ALL;
            return RANGE_ONE;
        }
        private static int nameToRange(string name)
        {
            // Matching ignores case, and unrecognised or empty text maps to One Account.
            if (string.Equals(name, RANGE_GROUP, StringComparison.OrdinalIgnoreCase)) return 2;
            if (string.Equals(name, RANGE_ALL, StringComparison.OrdinalIgnoreCase)) return 3;
            return 1;
        }


        /// <summary>
        /// Keyboard handling: Esc cancels, F2 confirms, Enter commits the
        /// Account Range or confirms. While an autocomplete popup is open
        /// the box owns every key.
        /// </summary>
        private void FrmAccLedgerOptions_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // This check comes first so that Esc and Enter go to the open list instead of
            // cancelling or confirming the dialog.
            if (PopRange.IsOpen || PopMaster.IsOpen) return;      // autocomplete popup owns the keys
            if (e.Key == Key.Escape) {
                e.Handled = true;
                close(false);
                return;
            }
            // F2 with any modifier held, such as Shift+F2, is ignored.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None) {
                e.Handled = true;
                confirm();
                return;
            }
            if (e.Key == Key.Return) {
                e.Handled = true;
                // Enter in the range box only commits the range, and Enter anywhere else confirms.
                if (TxtRange.IsKeyboardFocusWithin)
                    onRangeCommitted();      // Account Range popup closed; commit value + sync rest
                else
                    confirm();
                return;
            }
        }


        /// <summary>
        /// Validates the dialog and, on success, closes confirmed with the Account Range radio index, the master/group name, and the master_code resolved when picked.
        /// </summary>
        private void confirm()
        {
            clearError();
            TxtRange.UpdateTextBoxVals();           // commit any typed range
            // The range is read again from the text, because typed text may not have raised
            // EntryDone. MasterType below reads _currentRange, so this assignment must happen
            // before the lookup.
            _currentRange = nameToRange(TxtRange.Text);
            if (_currentRange == 3) {
                // All Accounts - no master name needed
                AccRange = 3;
                MasterName = string.Empty;
                MasterCode = 0;
                close(true);
                return;
            }
            TxtMaster.UpdateTextBoxVals();          // commit Master Selection
            string name = (TxtMaster.Text ?? string.Empty).Trim();
            if (CommonFnc.BlankStr(name)) {
                showError(LblMaster.Text + " is required.");
                return;
            }
            // name -> master_code; 0 = not a master, lookup failures
            // degrade to 0.
            long code;
            try {
                // The lookup is filtered by kind, so a group name fails under One Account and an
                // account name fails under Group of Accounts.
                code = Controller.Helpers.MasterHelper.MasterName2CodeIfExist(name, MasterType);
            } catch {
                code = 0;
            }
            if (code == 0) {
                showError("'" + name + "' does not exist. Pick a name from the list.");
                return;
            }
            // The outputs are assigned only on success, so a failed check leaves their earlier
            // values in place.
            AccRange = _currentRange;
            MasterName = name;
            MasterCode = code;
            close(true);
        }

        /// <summary>
        /// Shows a validation message and returns focus to the Master Selection box.
        /// </summary>
        private void showError(string message)
        {
            TxtError.Text = message;
            TxtError.Visibility = Visibility.Visible;
            // The master box is always visible here, because errors are only raised when the range
            // is not All Accounts.
            Dispatcher.BeginInvoke(new Action(() => TxtMaster.Focus()), DispatcherPriority.Input);
        }
        private void clearError()
        {
            TxtError.Text = string.Empty;
            TxtError.Visibility = Visibility.Collapsed;
        }
        private void close(bool confirmed)
        {
            CB.CloseAllOpenLists();
            // The host does the actual closing: true means confirmed, false means cancelled, and
            // with no subscriber nothing closes.
            RequestClose?.Invoke(this, confirmed);
        }
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            close(false);
        }
    }
}
