using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Controller.OCR;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// View-model for the master-mapping flow.
    ///
    /// Each pass lists the masters of a single kind (account, unit, item or
    /// bill sundry) that the invoice names but the company does not have.
    /// </summary>
    public class FrmOcrMasterMappingViewModel : INotifyPropertyChanged
    {
        private OcrMasterMappingDataDTO _data;
        private bool _isBusy;
        /// <summary>
        /// Default caption for the busy overlay; callers may replace it before setting IsBusy.
        /// </summary>
        private string _busyCaption = "Saving…";
        private OcrMasterRowViewModel _selectedRow;
        /// <summary>
        /// Starts true so the first row chosen by SetData cannot count as a not-ready to ready edge
        /// in autoAdvance.
        /// </summary>
        private bool _selectedWasReady = true;
        /// <summary>
        /// Set while a deferred selection change is queued; blocks a second advance until the
        /// dispatcher callback clears it.
        /// </summary>
        private bool _advancing;

        // ++++++++++++ P R O P E R T I E S +++++++++++++++++

        public ObservableCollection<OcrMasterRowViewModel> Rows { get; } =
            new ObservableCollection<OcrMasterRowViewModel>();

        /// <summary>True once the pass has been finished by the host.</summary>
        public bool EntryDone { get; private set; }

        // ++++++++++++ E V E N T S +++++++++++++++++

        public event EventHandler CloseRequested;
        public event EventHandler ProceedRequested;

        // ++++++++++++ P R O P E R T I E S (UI) +++++++++++++++++

        public bool IsBusy
        {
            get => _isBusy;
            // IsBusy feeds CanProceed and both primary button properties, so every change must
            // refresh them.
            set { _isBusy = value; raise(); raiseButtonState(); }
        }

        public string BusyCaption
        {
            get => _busyCaption;
            set { _busyCaption = value; raise(); }
        }

        public OcrMasterRowViewModel SelectedRow
        {
            get => _selectedRow;
            set
            {
                _selectedRow = value;
                // A null selection counts as ready, so clearing the selection never produces a
                // ready edge later.
                _selectedWasReady = value == null || value.IsReady;
                raise();
                raiseButtonState();
            }
        }

        /// <summary>
        /// The group the current pass fixes. Every row built by <c>SetData</c> has
        /// the same kind, so reading the first one is enough.
        /// </summary>
        public OcrMasterKind PassKind =>
            Rows.Count > 0 ? Rows[0].Kind : OcrMasterKind.Account;

        public string PassTitle
        {
            get
            {
                switch (PassKind)
                {
                    case OcrMasterKind.Account: return "Supplier Account";
                    case OcrMasterKind.Unit: return "Units";
                    case OcrMasterKind.BillSundry: return "Bill Sundries";
                    default: return "Items";
                }
            }
        }

        // The sidebar is dropped for an account pass with a single row; every
        // other pass lists its rows.
        public bool ShowRowList => !(PassKind == OcrMasterKind.Account && Rows.Count <= 1);

        /// <summary>
        /// A zero width collapses the sidebar column rather than hiding it, so the layout keeps its
        /// column count.
        /// </summary>
        public GridLength RowListWidth =>
            ShowRowList ? new GridLength(260) : new GridLength(0);

        public string HeaderText
        {
            get
            {
                var n = Rows.Count;
                string single, plural;
                switch (PassKind)
                {
                    case OcrMasterKind.Account:
                        single = "supplier account"; plural = "supplier accounts"; break;
                    case OcrMasterKind.Unit:
                        single = "unit"; plural = "units"; break;
                    case OcrMasterKind.BillSundry:
                        single = "bill sundry"; plural = "bill sundries"; break;
                    default:
                        single = "item"; plural = "items"; break;
                }

                // Singular and plural wording differ in verb and pronoun, e.g. 1 gives "This unit
                // ... Create it", 3 gives "3 units ... Create them".
                return n == 1
                    ? "This " + single + " on the invoice doesn't exist in the company. Create it, or map it to an existing master."
                    : n + " " + plural + " on the invoice don't exist in the company. Create them, or map them to existing masters.";
            }
        }

        // ++++++++++++ S T E P   P R O G R E S S +++++++++++++++++

        // Position of the current pass along Account -> Unit -> Item -> Bill Sundry.
        private int passIndex
        {
            // Any kind other than Account, Unit or Item maps to 3, so Bill Sundry and any later
            // kind share the last step.
            get
            {
                if (PassKind == OcrMasterKind.Account) { return 0; }
                if (PassKind == OcrMasterKind.Unit) { return 1; }
                if (PassKind == OcrMasterKind.Item) { return 2; }
                return 3;
            }
        }

        public bool StepAccountActive => passIndex == 0;
        public bool StepAccountDone => passIndex > 0;
        /// <summary>
        /// The account step is first, so it is never pending.
        /// </summary>
        public bool StepAccountPending => false;

        public bool StepUnitActive => passIndex == 1;
        public bool StepUnitDone => passIndex > 1;
        public bool StepUnitPending => passIndex < 1;

        public bool StepItemActive => passIndex == 2;
        public bool StepItemDone => passIndex > 2;
        public bool StepItemPending => passIndex < 2;

        public bool StepBillSundryActive => passIndex == 3;
        /// <summary>
        /// The bill sundry step is last; it shows as active, never done, while its pass is open.
        /// </summary>
        public bool StepBillSundryDone => false;
        public bool StepBillSundryPending => passIndex < 3;

        private void raiseSteps()
        {
            raise(nameof(StepAccountActive)); raise(nameof(StepAccountDone)); raise(nameof(StepAccountPending));
            raise(nameof(StepUnitActive)); raise(nameof(StepUnitDone)); raise(nameof(StepUnitPending));
            raise(nameof(StepItemActive)); raise(nameof(StepItemDone)); raise(nameof(StepItemPending));
            raise(nameof(StepBillSundryActive)); raise(nameof(StepBillSundryDone)); raise(nameof(StepBillSundryPending));
        }

        /// <summary>
        /// Empty Rows never allows proceeding, even though All would be true on an empty list.
        /// </summary>
        public bool CanProceed =>
            !IsBusy && Rows.Count > 0 && Rows.All(r => r.IsReady);

        private OcrMasterRowViewModel firstUnresolved(OcrMasterRowViewModel except = null)
        {
            // ReferenceEquals skips the given row itself, not another row that happens to compare
            // equal.
            return Rows.FirstOrDefault(r => !r.IsReady && !ReferenceEquals(r, except));
        }

        private OcrMasterRowViewModel firstOtherUnresolved()
        {
            return firstUnresolved(SelectedRow);
        }

        /// <summary>
        /// The button steps through the pass, so its label says what happens
        /// next: "Next Unit" while there is another row to sort out, "Proceed"
        /// once there isn't.
        /// </summary>
        public string PrimaryButtonText
        {
            get
            {
                // Only rows other than the selected one count, so the label switches to "Proceed"
                // while the operator is still on the last open row.
                if (firstOtherUnresolved() != null)
                {
                    if (PassKind == OcrMasterKind.Unit) { return "Next Unit"; }
                    if (PassKind == OcrMasterKind.BillSundry) { return "Next Bill Sundry"; }
                    if (PassKind == OcrMasterKind.Account) { return "Next Account"; }
                    return "Next Item";
                }
                return "Proceed";
            }
        }

        public bool PrimaryButtonEnabled
        {
            get
            {
                if (IsBusy) { return false; }
                // On item and account pages the selected row must be ready before the button can
                // step onward; other pages let the operator skip an unready row.
                if (gatesOnCurrentRow) { return SelectedRow != null && SelectedRow.IsReady; }
                // Enabled while another row is open to jump to, or once every row is ready.
                return firstOtherUnresolved() != null || CanProceed;
            }
        }

        /// <summary>
        /// Where the button is enabled only while the selected row is ready.
        /// The item and account pages do that.
        /// </summary>
        private bool gatesOnCurrentRow
        {
            get { return PassKind == OcrMasterKind.Item || PassKind == OcrMasterKind.Account; }
        }

        private void raiseButtonState()
        {
            raise(nameof(CanProceed));
            raise(nameof(PrimaryButtonText));
            raise(nameof(PrimaryButtonEnabled));
            // Makes WPF requery command CanExecute states after the row state changes.
            CommandManager.InvalidateRequerySuggested();
        }

        public event EventHandler FocusNameRequested;
        public void requestFocusName() => FocusNameRequested?.Invoke(this, EventArgs.Empty);

        public ICommand ProceedCommand { get; }
        public ICommand CancelCommand { get; }

        // ++++++++++++ C O N S T R U C T O R +++++++++++++++++

        public FrmOcrMasterMappingViewModel()
        {
            ProceedCommand = new RelayCommand(_ => primaryAction());
            CancelCommand = new RelayCommand(_ => cancel());
        }

        // ++++++++++++ P U B L I C   M E T H O D S +++++++++++++++++

        public void SetData(OcrMasterMappingDataDTO data)
        {
            try
            {
                // A null argument becomes an empty DTO, so Rows ends empty and Proceed stays
                // disabled instead of failing.
                _data = data ?? new OcrMasterMappingDataDTO();
                Rows.Clear();

                // Each row handler is attached once here; Rows.Clear does not detach handlers from
                // rows built by an earlier call.
                foreach (var pending in _data.MissingMasters)
                {
                    var row = new OcrMasterRowViewModel(pending, _data);
                    row.RowChanged += onRowChanged;
                    Rows.Add(row);
                }

                // Selects the first unresolved row, or the first row when all are already ready.
                SelectedRow = firstUnresolved() ?? Rows.FirstOrDefault();
                // PassKind and everything derived from it read Rows[0], so these are raised after
                // the rows are rebuilt.
                raise(nameof(PassKind));
                raise(nameof(PassTitle));
                raise(nameof(ShowRowList));
                raise(nameof(RowListWidth));
                raise(nameof(HeaderText));
                raiseSteps();
                raiseButtonState();
                requestFocusName();
                // Runs last so the selection it makes on idle overrides the selection made above.
                warnGstinStateOnLoad();
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmOcrMasterMappingViewModel.SetData", "", ex, "", "", 0);
            }
        }

        /// <summary>
        /// Surfaces GSTIN/STATE mismatches on an account pass as a single
        /// warning, NOT a gate, and selects the first offending row.
        /// </summary>
        private void warnGstinStateOnLoad()
        {
            if (PassKind != OcrMasterKind.Account) { return; }

            OcrMasterRowViewModel first = null;
            var count = 0;
            foreach (var r in Rows)
            {
                // Treats an empty GstinStateMismatch string as no mismatch; the rule assumes the
                // row never returns null there.
                if (r.GstinStateMismatch.Length > 0)
                {
                    count++;
                    if (first == null) { first = r; }
                }
            }
            if (first == null) { return; }

            // Deferred to idle so the dialog finishes opening before the modal
            // warning is shown.
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                new Action(() =>
                {
                    try
                    {
                        // The row is selected before the popup so it is already highlighted behind
                        // the modal warning.
                        SelectedRow = first;
                        PopupService.Instance.ShowWarning(
                            "GSTIN and State Mismatch",
                            count == 1
                                ? first.GstinStateMismatch
                                : count + " accounts have a GSTIN that does not match their State. Fix the rows marked △ — the first one is selected.");
                        requestFocusName();
                    }
                    catch (Exception ex)
                    {
                        Controller.Helpers.CommonFnc.logErrorToFile("FrmOcrMasterMappingViewModel.warnGstinStateOnLoad", "", ex, "", "", 0);
                    }
                }));
        }

        public OcrMasterMappingDataDTO GetData()
        {
            try
            {
                // No DTO exists until SetData has run, so nothing is returned.
                if (_data == null) { return null; }
                // Rebuilds Pending from the rows so the operator's edits replace the pass's input
                // list.
                _data.MissingMasters = Rows.Select(r => r.ToDto()).ToList();
                return _data;
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile("FrmOcrMasterMappingViewModel.GetData", "", ex, "", "", 0);
                // On failure the DTO is returned with its Pending list as it was before this call.
                return _data;
            }
        }

        // ++++++++++++ P R I V A T E   M E T H O D S +++++++++++++++++

        private void onRowChanged()
        {
            raiseButtonState();
            // The button state is refreshed before autoAdvance reads the selection and ready
            // flags.
            autoAdvance();
        }

        /// <summary>
        /// Moves on when the selected row becomes ready.
        ///
        /// Account and Item rows never auto-advance.
        /// </summary>
        private void autoAdvance()
        {
            // Ignores changes made while an advance is pending or while saving.
            if (_advancing || IsBusy) { return; }
            if (PassKind == OcrMasterKind.Account) { return; }
            if (PassKind == OcrMasterKind.Item) { return; }

            var cur = SelectedRow;
            if (cur == null) { return; }

            // Only act on the edge, not on every keystroke of an already-valid row.
            var became = cur.IsReady && !_selectedWasReady;
            // Updated before the early return so the next change compares against this state.
            _selectedWasReady = cur.IsReady;
            if (!became) { return; }

            advanceFrom(cur);
        }

        /// <summary>
        /// Enter on a ready item row moves to the next unresolved row. Returns
        /// true when it advanced, so the view can swallow the Enter.
        /// </summary>
        public bool advanceItemOnEnter()
        {
            if (_advancing || IsBusy) { return false; }
            if (PassKind != OcrMasterKind.Item) { return false; }

            var cur = SelectedRow;
            if (cur == null || !cur.IsReady) { return false; }

            return advanceFrom(cur);
        }

        private bool advanceFrom(OcrMasterRowViewModel cur)
        {
            // Returns false when no other row is open, so the selection stays put on the last
            // ready row.
            var next = firstUnresolved(cur);
            if (next == null) { return false; }

            // The selection change is queued at Background priority so the current edit and
            // binding update finish first; _advancing blocks re-entry meanwhile.
            _advancing = true;
            Application.Current?.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                try
                {
                    SelectedRow = next;
                    requestFocusName();
                }
                finally { _advancing = false; }
            }));
            // Returns true as soon as the move is queued, before the selection actually changes.
            return true;
        }

        /// <summary>
        /// Step through the pass: select the next unresolved row, or, once every
        /// row is ready and no name conflicts, raise ProceedRequested.
        /// </summary>
        private void primaryAction()
        {
            if (IsBusy) { return; }

            if (gatesOnCurrentRow)
            {
                // Item and account pages stop here until the current row is ready, matching
                // PrimaryButtonEnabled.
                if (SelectedRow == null || !SelectedRow.IsReady) { return; }
            }

            var next = firstOtherUnresolved();
            if (next != null)
            {
                SelectedRow = next;
                requestFocusName();
            }
            else if (CanProceed)
            {
                // Name conflicts are only checked at the final Proceed step, not while stepping
                // between rows.
                if (stopOnNameConflicts()) { return; }
                ProceedRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stops Proceed when a "Create" row's name is already taken, either by
        /// an existing master or by another row in this batch. Every offending
        /// row gets its own message and the first one is selected.
        /// </summary>
        private bool stopOnNameConflicts()
        {
            OcrMasterRowViewModel first = null;
            var conflicts = 0;
            // Case-insensitive, so "Box" and "box" in the same batch count as a duplicate.
            var seen = new Dictionary<string, OcrMasterRowViewModel>(StringComparer.OrdinalIgnoreCase);

            foreach (var r in Rows)
            {
                // Mapped rows use an existing master, so only rows being created need a unique
                // name.
                if (!r.IsCreate) { continue; }

                var typed = (r.Name ?? string.Empty).Trim();
                // A check against existing masters comes first; an empty message means no clash
                // was found there.
                var msg = OcrMasterMappingService.createNameConflict(r.Kind, r.OcrName, typed);

                if (msg.Length == 0)
                {
                    // The first row to use a name keeps it; each later row with the same trimmed
                    // name is flagged.
                    if (seen.TryGetValue(typed, out var same))
                    {
                        msg = "\"" + typed + "\" is also the name given to \"" + same.OcrName
                            + "\" on this invoice. Give each " + r.KindLabel.ToLowerInvariant() + " a different name.";
                    }
                    else
                    {
                        // A name is recorded only when it has no clash with existing masters, so a
                        // row already flagged does not block later rows.
                        seen[typed] = r;
                    }
                }

                if (msg.Length == 0) { continue; }

                // Every offending row is marked, not only the first, so the operator can find each
                // one in the list.
                r.SetNameConflict(msg);
                conflicts++;
                if (first == null) { first = r; }
            }

            if (first == null) { return false; }

            SelectedRow = first;
            PopupService.Instance.ShowWarning(
                "Name Already Exists",
                conflicts == 1
                    ? first.ValidationMessage
                    : conflicts + " rows can't be created with their current names. Fix the rows marked △ — the first one is selected.");
            requestFocusName();
            return true;
        }

        private void cancel()
        {
            if (IsBusy) { return; }
            // The default answer is No, so pressing Enter on the prompt keeps the dialog open.
            if (!PopupService.Instance.AskYesNoDefaultNo(
                "If you stop now, the scanned invoice will not be loaded into the voucher. Do you want to stop?",
                "Stop Master Mapping?"))
            {
                return;
            }
            // The host reads EntryDone after CloseRequested to tell a completed flow from a
            // stopped one.
            EntryDone = false;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by the host once every pass is complete. CloseRequested
        /// without EntryDone surfaces as an abort.
        /// </summary>
        public void Finish()
        {
            EntryDone = true;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void Abort()
        {
            EntryDone = false;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // ++++++++++++ I N O T I F Y   P R O P E R T Y   C H A N G E D +++++++++++++++++

        public event PropertyChangedEventHandler PropertyChanged;
        private void raise([CallerMemberName] string p = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(p));
    }
}
