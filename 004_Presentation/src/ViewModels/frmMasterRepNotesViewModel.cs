/*
 * Runs a report-notes panel. LoadNotes stores the report context and fills ReportNotes from
 * IGSTRepository for the current financial year. The view reports grid selection and focus to this
 * class, and the New, Save and Delete commands write through the repository and then reload the
 * list. Editing rights combine four things: the session's super-user flag, its report-notes
 * setting, ownership by user name, and the note's financial year; the same test runs on selection,
 * after save and in the delete checks. Snapshots of the shown text and date are retaken whenever a
 * row is loaded or saved, so quitting can ask before discarding edits. ReportNoteItem holds one
 * grid row with change notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Presentation.Commands;
using Controller.Registry;
using Controller.Interfaces;
using Controller.Constants;
using Controller.Services;
using Domain.Entities;
using Domain.Users.Core;
using Presentation.Models;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for the Report Notes panel.
    /// </summary>
    public class frmMasterRepNotesViewModel : INotifyPropertyChanged
    {
        // ── Original DB values for change detection ────────────────────────────
        private string _originalNotesContent = "";
        /// <summary>
        /// Pairs with _originalNotesContent above. Both hold the values as last loaded or saved,
        /// with the date formatted as dd-MM-yyyy, and hasUnsavedChanges compares the bound text
        /// against them with ordinal equality.
        /// </summary>
        private string _originalNoteDate = "";

        // ── State variables ────────────────────────────────────────────────────
        private int _noteRepID;
        /// <summary>
        /// The report context fields are set only by LoadNotes; _noteRepID selects which notes are
        /// loaded and which report a new note is inserted under.
        /// </summary>
        private int _repID;
        private int _subRepID;
        private long _masterCode;
        private DateTime _reportDate;
        private string _titleText;
        private string _noteDate;
        private string _notesContent;
        private ObservableCollection<ReportNoteItem> _reportNotes;
        /// <summary>
        /// -1 means no row is selected, which saveNote treats as insert mode and canDelete rejects.
        /// </summary>
        private int _selectedRowIndex;
        /// <summary>
        /// The focus zone gates the commands: Save only from the notes text, New and Delete only
        /// from the grid.
        /// </summary>
        private FocusZone _activeFocus;
        private bool _isNotesEditable;
        private bool _isDateEditable;
        private bool _isSaveButtonVisible = true;
        private bool _isViewOnly;
        /// <summary>
        /// These flags show in-panel confirmation overlays; the deletion and closing they guard run
        /// only through ConfirmDeleteCommand and ConfirmDiscardCommand.
        /// </summary>
        private bool _isDeleteConfirmVisible;
        private bool _isUnsavedConfirmVisible;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        /// <summary>
        /// Raised by the back handler, by quitting with no pending edits and by confirming a
        /// discard.
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Fires after any INSERT/UPDATE/DELETE so the parent
        /// can reload its grid.
        /// </summary>
        public event EventHandler NotesChanged;

        /// <summary>
        /// Raised after New and after cancelling a discard with changed text; the grid request
        /// follows a save or a delete.
        /// </summary>
        public event EventHandler RequestFocusNotes;
        public event EventHandler RequestFocusGrid;

        // ── Title ──────────────────────────────────────────────────────────────
        public string TitleText
        {
            get => _titleText;
            set => setProperty(ref _titleText, value);
        }

        // ── Bound to txtDate.Text ──────────────────────────────────────────────
        public string NoteDate
        {
            get => _noteDate;
            set => setProperty(ref _noteDate, value);
        }

        // ── Bound to txtNotes.Text ─────────────────────────────────────────────
        public string NotesContent
        {
            get => _notesContent;
            set => setProperty(ref _notesContent, value);
        }

        // ── Collection of saved notes ──────────────────────────────────────────
        public ObservableCollection<ReportNoteItem> ReportNotes
        {
            // Only the constructor assigns the collection; loads clear and refill this same
            // instance, so bindings to it stay attached.
            get => _reportNotes;
            set => setProperty(ref _reportNotes, value);
        }

        // ── noteSelected / selectedRow ─────────────────────────────────────────
        //    Set by code-behind when DataGrid selection changes.
        public int SelectedRowIndex
        {
            get => _selectedRowIndex;
            set
            {
                // Command availability depends on the selected index, so a real change
                // re-evaluates CanExecute.
                if (setProperty(ref _selectedRowIndex, value))
                    raiseCommandStates();
            }
        }

        // ── Active focus zone ───────────────────────────────────────────────
        public FocusZone ActiveFocus
        {
            get => _activeFocus;
            set
            {
                if (setProperty(ref _activeFocus, value))
                    raiseCommandStates();
            }
        }

        // ── Can user type / edit the notes text box ──────────────────────────
        public bool IsNotesEditable
        {
            get => _isNotesEditable;
            set
            {
                // IsNotesReadOnly is computed, so its change is raised here by hand. Command
                // states are not refreshed here, which is why OnNoteRowSelected calls
                // raiseCommandStates itself after changing editability.
                if (setProperty(ref _isNotesEditable, value))
                    onPropertyChanged(nameof(IsNotesReadOnly));
            }
        }

        /// <summary>
        /// Read-only when editing is off or view-only mode is on; for example, editable true with
        /// IsViewOnly true still gives true.
        /// </summary>
        public bool IsNotesReadOnly => !_isNotesEditable || _isViewOnly;

        // ── Can user edit the date box ───────────────────────────────────────
        public bool IsDateEditable
        {
            get => _isDateEditable;
            set => setProperty(ref _isDateEditable, value);
        }

        // ── Save button visible ─────────────────────────────────────────────
        //    Hidden when view-only mode is switched on.
        public bool IsSaveButtonVisible
        {
            get => _isSaveButtonVisible;
            set => setProperty(ref _isSaveButtonVisible, value);
        }

        // ── View Only mode ───────────────────────────────────────────────────
        public bool IsViewOnly
        {
            get => _isViewOnly;
            set
            {
                // Switching on hides Save; switching off leaves IsSaveButtonVisible as it was.
                // Both ways refresh IsNotesReadOnly and the commands, since every CanExecute
                // predicate reads _isViewOnly.
                if (setProperty(ref _isViewOnly, value))
                {
                    // In view-only mode, always hide save button
                    if (_isViewOnly) IsSaveButtonVisible = false;
                    onPropertyChanged(nameof(IsNotesReadOnly));
                    raiseCommandStates();
                }
            }
        }

        // ── Delete confirmation overlay ────────────────────────────────────
        public bool IsDeleteConfirmVisible
        {
            get => _isDeleteConfirmVisible;
            set => setProperty(ref _isDeleteConfirmVisible, value);
        }

        // ── Unsaved changes confirmation overlay ───────────────────────────
        public bool IsUnsavedConfirmVisible
        {
            get => _isUnsavedConfirmVisible;
            set => setProperty(ref _isUnsavedConfirmVisible, value);
        }

        // ── Commands ──────────────────────────────────────────────────────────
        public RelayCommand NewCommand { get; }          // cmdNew_Click
        public RelayCommand DeleteCommand { get; }       // cmdDelete_Click
        public RelayCommand SaveCommand { get; }         // cmdSave_Click
        public RelayCommand QuitCommand { get; }         // cmdQuit_Click
        public RelayCommand ConfirmDeleteCommand { get; }
        public RelayCommand CancelDeleteCommand { get; }
        public RelayCommand ConfirmDiscardCommand { get; }
        public RelayCommand CancelDiscardCommand { get; }

        // ----------------------------------------------------------------------
        public frmMasterRepNotesViewModel()
        {
            // The top-bar back arrow is wired to backCmdExecute, which receives the command
            // parameter from the view.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText              = "Report Notes",
                    UsedForListing         = false,
                    StarSource             = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource      = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource          = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand            = new Presentation.Commands.RelayCommand(backCmdExecute)
                }
            };

            TitleText        = "Report Notes";
            NoteDate         = DateTime.Today.ToString("dd-MM-yyyy");
            NotesContent     = "";
            // _selectedRowIndex starts at 0, so this is a real change and raises command states
            // while the commands are still null; the null-conditional calls in raiseCommandStates
            // allow for that.
            SelectedRowIndex = -1;
            IsNotesEditable  = true;
            IsDateEditable   = true;
            ReportNotes      = new ObservableCollection<ReportNoteItem>();

            // Save, New and Delete have CanExecute predicates refreshed through
            // raiseCommandStates; Quit and the overlay commands can always run.
            SaveCommand = new RelayCommand(
                _ => saveNote(),
                _ => canSave());

            NewCommand = new RelayCommand(
                _ => addNote(),
                _ => canNew());

            DeleteCommand = new RelayCommand(
                _ => deleteNote(),
                _ => canDelete());

            QuitCommand             = new RelayCommand(_ => quitNote());
            ConfirmDeleteCommand    = new RelayCommand(_ => confirmDelete());
            CancelDeleteCommand     = new RelayCommand(_ => IsDeleteConfirmVisible = false);
            ConfirmDiscardCommand   = new RelayCommand(_ => confirmDiscard());
            CancelDiscardCommand    = new RelayCommand(_ => cancelDiscard());

            // Initialize save button visibility
            IsSaveButtonVisible = true;
        }

        // ── Called by DataGrid SelectionChanged (code-behind) ───────────────
        public void OnNoteRowSelected(int row)
        {
            // Out of range, including -1 from a cleared selection or any row of an empty list,
            // deselects and locks both boxes but leaves the shown text and the snapshots as they
            // were.
            if (row < 0 || ReportNotes == null || row >= ReportNotes.Count)
            {
                SelectedRowIndex = -1;
                IsNotesEditable  = false;  // EX: empty row -> no edit
                IsDateEditable   = false;  // EX: empty row -> no date edit
                return;
            }

            SelectedRowIndex = row;
            var note = ReportNotes[row];

            // Populate date and notes from the selected row
            NoteDate     = note.FeededDate.ToString("dd-MM-yyyy");
            NotesContent = note.Description;

            // Snapshot for unsaved-change detection
            _originalNotesContent = note.Description;
            // The snapshot is taken in the same format as NoteDate, so an untouched row compares
            // equal.
            _originalNoteDate     = note.FeededDate.ToString("dd-MM-yyyy");

            // Recheck editable state based on current selection
            bool editable = false;
            // Editable needs three things: add rights (super user, or a report-notes setting other
            // than View Only or Not Allowed), ownership or super-user status, and a FinYearDate
            // year equal to the current one. A super user on a note from an earlier year gets
            // false, and so does a user with add rights on another user's current-year note.
            if (isSuperUser() || isAddView())
            {
                // Ownership is a case-insensitive match on user name, so names differing only in
                // letter case count as the same user.
                bool isSameUser = string.Equals(note.UserName, getCurrentUserName(), StringComparison.OrdinalIgnoreCase);
                bool isCurrentFY = note.FinYearDate.Year == CompSettings.CurFY.Year;
                editable = (isSuperUser() || isSameUser) && isCurrentFY;
            }
            IsNotesEditable = editable;
            IsDateEditable  = editable;

            // Editability changes do not refresh the commands by themselves, and canSave reads
            // _isNotesEditable, so the refresh is done here.
            raiseCommandStates();
        }

        // ── Load notes for the given report context ─────────────────────────
        public void LoadNotes(
            int noteRepID,
            int repID,
            int subRepID,
            long masterCode,
            DateTime reportDate)
        {
            // The context is stored first because loadNotesInternal reads _noteRepID.
            _noteRepID = noteRepID;
            _repID = repID;
            _subRepID = subRepID;
            _masterCode = masterCode;
            _reportDate = reportDate;

            // The form and snapshot are reset to matching empty new-note values, so quitting right
            // after a load finds nothing unsaved.
            ReportNotes.Clear();
            NotesContent = "";
            NoteDate = DateTime.Today.ToString("dd-MM-yyyy");
            SelectedRowIndex = -1;
            IsNotesEditable = true;   // Empty = editable by default
            IsDateEditable  = true;
            // Snapshot — no note loaded, nothing to compare against
            _originalNotesContent = "";
            _originalNoteDate     = DateTime.Today.ToString("dd-MM-yyyy");

            loadNotesInternal();
            // Fires even when loading failed and left the list empty, since loadNotesInternal does
            // not report errors.
            NotesChanged?.Invoke(this, EventArgs.Empty);
        }

        // ----------------------------------------------------------------------
        // Back command handler: navigate back or close the window, then raise RequestClose
        private void backCmdExecute(object obj)
        {
            // Only a DependencyObject parameter lets the handler find a NavigationService or host
            // window; with any other parameter, including null, it just raises RequestClose.
            if (obj is System.Windows.DependencyObject depObj)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                // Going back returns early, so RequestClose is not raised then; closing the window
                // does fall through to it.
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                    return;
                }

                var window = System.Windows.Window.GetWindow(depObj);
                if (window != null)
                {
                    window.Close();
                }
            }

            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        // ----------------------------------------------------------------------
        // CanExecute predicates
        private bool canSave() =>
            ActiveFocus == FocusZone.NotesText && !_isViewOnly && _isNotesEditable;

        /// <summary>
        /// canSave needs the NotesText zone and an editable note. canNew mirrors the rights test in
        /// addNote. canDelete checks only focus, mode and range; deleteNote applies the rights,
        /// year and ownership checks with warnings when the command runs.
        /// </summary>
        private bool canNew() =>
            ActiveFocus == FocusZone.Grid && !_isViewOnly && (isSuperUser() || isAddView());

        private bool canDelete() =>
            ActiveFocus == FocusZone.Grid && !_isViewOnly
            && ReportNotes != null && SelectedRowIndex >= 0
            && SelectedRowIndex < ReportNotes.Count;

        private void raiseCommandStates()
        {
            SaveCommand?.RaiseCanExecuteChanged();
            NewCommand?.RaiseCanExecuteChanged();
            DeleteCommand?.RaiseCanExecuteChanged();
        }

        // Check if current user is Super User
        private bool isSuperUser()
        {
            // Before the session is initialized no one is a super user, and a null context or
            // profile also gives false.
            if (!UserSession.isInitialized)
                return false;

            return UserSession.userContext?.profile?.isSuperUser ?? false;
        }

        // Check if user has Add/Edit access for Notes
        //
        // Checks UserSession.userContext.general.reportNotes
        // "View Only" → False
        // "Not Allowed" → False
        // Empty / anything else → True
        private bool isAddView()
        {
            if (!UserSession.isInitialized)
                return true; // default to true before session set

            string setting = UserSession.userContext?.general?.reportNotes;

            // A missing or empty setting grants access, and the two restrictive values match
            // ignoring case, so "view only" also returns false.
            if (string.IsNullOrEmpty(setting))
                return true;

            if (setting.Equals("View Only", StringComparison.OrdinalIgnoreCase))
                return false;

            if (setting.Equals("Not Allowed", StringComparison.OrdinalIgnoreCase))
                return false;

            return true; // "Default" / "No Restriction" / unknown = full access
        }

        // Get current user name for user-based restriction
        private string getCurrentUserName()
        {
            // Used for ownership comparisons and as the author on insert. Without an initialized
            // session, or with an empty name, the literal "Admin" is returned, so notes stored
            // under that name then count as the current user's.
            if (UserSession.isInitialized)
            {
                var name = UserSession.userContext?.profile?.userName;
                if (!string.IsNullOrEmpty(name))
                    return name;
            }
            return "Admin"; // Default fallback
        }

        // ----------------------------------------------------------------------
        //  CRUD Operations
        // ----------------------------------------------------------------------
        // ----------------------------------------------------------------------
        // New note: clear form, switch to edit mode.
        private void addNote()
        {
            // Check access rights
            if (!isSuperUser() && !isAddView())
            {
                // Repeats the canNew rights test and explains a refusal with a warning instead of
                // doing nothing.
                Presentation.Services.PopupService.Instance.ShowWarning(
                    "Can't Add Note !",
                    "You don't have rights to Add Notes.");
                return;
            }

            // Setting SelectedRowIndex to -1 is what puts saveNote into insert mode.
            SelectedRowIndex = -1;
            NoteDate         = DateTime.Today.ToString("dd-MM-yyyy");
            NotesContent     = "";
            IsNotesEditable  = true;
            IsDateEditable   = true;

            // Reset original snapshot for Add mode so unsaved-change detection works correctly
            _originalNotesContent = "";
            _originalNoteDate     = DateTime.Today.ToString("dd-MM-yyyy");

            // The view is asked to focus the notes box; canSave needs ActiveFocus to be NotesText.
            RequestFocusNotes?.Invoke(this, EventArgs.Empty);
        }

        // ----------------------------------------------------------------------
        // Save note: INSERT (new) or UPDATE (existing).
        // ----------------------------------------------------------------------
        private void saveNote()
        {
            // Whitespace-only text counts as blank. NoteDate must then parse exactly as
            // dd-MM-yyyy, so a one-digit day or slash separators fail. Checks stop at the first
            // failure with one warning.
            if (string.IsNullOrWhiteSpace(NotesContent))
            {
                PopupService.Instance.ShowWarning("Could Not Save", "Note is blank.");
                return;
            }

            // Validate date format
            if (!DateTime.TryParseExact(NoteDate, "dd-MM-yyyy", null, DateTimeStyles.None, out var parsedDate))
            {
                PopupService.Instance.ShowWarning("Field Invalid", "Invalid Date.");
                return;
            }

            // Ownership checks
            long updatedNoteID = 0;

            // With a row selected this is an update, and the current user must own the row unless
            // super user. With none it is an insert that needs add rights; both cases share the
            // same warning text.
            if (SelectedRowIndex >= 0 && SelectedRowIndex < ReportNotes.Count)
            {
                var existing = ReportNotes[SelectedRowIndex];
                if (!isSuperUser() && !string.Equals(
                    existing.UserName,
                    getCurrentUserName(),
                    StringComparison.OrdinalIgnoreCase))
                {
                    PopupService.Instance.ShowWarning(
                        "Can't edit !",
                        "Cannot add/edit notes of some other user.");
                    return;
                }
            }
            else
            {
                if (!isSuperUser() && !isAddView())
                {
                    PopupService.Instance.ShowWarning(
                        "Can't edit !",
                        "Cannot add/edit notes of some other user.");
                    return;
                }
            }

            try
            {
                // The repository is resolved from ServiceRegistry on each call.
                var repo = ServiceRegistry.Resolve<IGSTRepository>();
                // The same range test picks UPDATE or INSERT. updatedNoteID keeps the edited row's
                // ID so it can be reselected after the reload rebuilds the list.
                if (SelectedRowIndex >= 0 && SelectedRowIndex < ReportNotes.Count)
                {
                    var existing = ReportNotes[SelectedRowIndex];
                    updatedNoteID = existing.NoteID;
                    repo.updateReportNotes((int)existing.NoteID, NotesContent.Trim(), parsedDate);
                }
                else
                {
                    // The insert takes a fresh ID from the repository, the panel's _noteRepID, the
                    // note date's month, the current financial year, the trimmed text, the author
                    // from getCurrentUserName and the current time.
                    repo.insertReportNote(
                        repo.getNewReportNoteID(), _noteRepID, parsedDate.Month, CompSettings.CurFY.Year,
                        NotesContent.Trim(), parsedDate, getCurrentUserName(), DateTime.Now);
                }
                // Reloading replaces every ReportNoteItem, so the selection is restored by ID
                // rather than by the old index.
                loadNotesInternal();
            }
            catch (Exception ex)
            {
                // On failure the method returns before the snapshot update and before the
                // NotesChanged and focus events.
                PopupService.Instance.ShowError("Report Notes", "SaveNote error: " + ex.Message);
                return;
            }

            // Highlight the updated/newly inserted note in grid
            if (updatedNoteID > 0)
            {
                highlightNoteByID(updatedNoteID);
            }
            else
            {
                // New insert — find by highest NoteID (just inserted)
                int latestIdx = -1;
                // The inserted row is taken to be the one with the largest NoteID; IDs 3, 9 and 5
                // select index 1. Because latestID starts at 0, IDs of 0 or below are never
                // picked.
                long latestID = 0;
                for (int i = 0; i < ReportNotes.Count; i++)
                {
                    if (ReportNotes[i].NoteID > latestID)
                    {
                        latestID = ReportNotes[i].NoteID;
                        latestIdx = i;
                    }
                }
                if (latestIdx >= 0)
                    highlightNoteByID(latestID);
                else
                {
                    // No row with a positive ID exists, for example after a failed or empty
                    // reload, so the form is cleared and locked.
                    NotesContent = "";
                    NoteDate = DateTime.Today.ToString("dd-MM-yyyy");
                    SelectedRowIndex = -1;
                    IsNotesEditable = false;
                    IsDateEditable = false;
                }
            }

            // Update snapshot — row is saved, mark as no pending changes
            _originalNotesContent = NotesContent;
            // The snapshot takes whatever the form now shows, so a saved row reads as unchanged
            // and quitting will not prompt.
            _originalNoteDate     = NoteDate;

            // NotesChanged lets the parent reload its grid; focus returns to the grid, where New
            // and Delete become available.
            NotesChanged?.Invoke(this, EventArgs.Empty);
            RequestFocusGrid?.Invoke(this, EventArgs.Empty);
        }

        // Highlight a note in the grid by its NoteID
        private void highlightNoteByID(long noteID)
        {
            // Linear search. The match sets text, date and snapshot together, then applies the
            // same editability rule as OnNoteRowSelected; an ID not in the list leaves everything
            // unchanged.
            for (int i = 0; i < ReportNotes.Count; i++)
            {
                if (ReportNotes[i].NoteID == noteID)
                {
                    SelectedRowIndex = i;
                    NoteDate = ReportNotes[i].FeededDate.ToString("dd-MM-yyyy");
                    NotesContent = ReportNotes[i].Description;
                    _originalNotesContent = NotesContent;
                    _originalNoteDate = NoteDate;

                    bool editable = false;
                    if (isSuperUser() || isAddView())
                    {
                        bool isSameUser = string.Equals(
                            ReportNotes[i].UserName, getCurrentUserName(), StringComparison.OrdinalIgnoreCase);
                        bool isCurrentFY = ReportNotes[i].FinYearDate.Year == CompSettings.CurFY.Year;
                        editable = (isSuperUser() || isSameUser) && isCurrentFY;
                    }
                    IsNotesEditable = editable;
                    IsDateEditable  = editable;
                    break;
                }
            }
        }

        // ----------------------------------------------------------------------
        // Delete selected note.
        // ----------------------------------------------------------------------
        private void deleteNote()
        {
            // Only validates and opens the confirmation overlay; the repository call happens in
            // confirmDelete.
            if (ReportNotes == null || SelectedRowIndex < 0 || SelectedRowIndex >= ReportNotes.Count)
                return;

            var note = ReportNotes[SelectedRowIndex];

            // Access control
            if (!isAddView() && !isSuperUser())
            {
                // Rights are tested before year and ownership, so a user without add rights sees
                // this message even for another year's note.
                PopupService.Instance.ShowWarning("Can't Delete Note !", "You don't have rights to edit/delete Notes.");
                return;
            }

            // Financial year control
            if (note.FinYearDate.Year != CompSettings.CurFY.Year)
            {
                PopupService.Instance.ShowWarning("Can't Delete Note !", "You can not delete the Report Notes of other F.Y.");
                return;
            }

            // User-specific control
            if (!isSuperUser() && !string.Equals(note.UserName, getCurrentUserName(), StringComparison.OrdinalIgnoreCase))
            {
                PopupService.Instance.ShowWarning("Can't Delete Note !", "You cannot edit/delete Notes of other user.");
                return;
            }

            // Nothing is deleted yet; ConfirmDeleteCommand or CancelDeleteCommand closes the
            // overlay.
            IsDeleteConfirmVisible = true;
        }

        // Execute delete after user confirms in ConfirmBox
        private void confirmDelete()
        {
            // Hidden first so the overlay closes on every path, including the early returns.
            IsDeleteConfirmVisible = false;

            // The index is read afresh here rather than carried over from deleteNote, so it is
            // range-checked again.
            if (ReportNotes == null || SelectedRowIndex < 0 || SelectedRowIndex >= ReportNotes.Count)
                return;

            var note = ReportNotes[SelectedRowIndex];
            // The old position is kept because the reload rebuilds the list.
            int currentIdx = SelectedRowIndex;

            try
            {
                var repo = ServiceRegistry.Resolve<IGSTRepository>();
                // On a repository error the method returns without reloading, raising NotesChanged
                // or moving focus.
                repo.deleteReportNote((int)note.NoteID);
            }
            catch (Exception)
            {
                // Silent on error
                return;
            }

            // Reload and reselect the nearest remaining row
            loadNotesInternal();
            if (ReportNotes.Count > 0)
            {
                // Keeps the same position, which now holds the following row, or falls back to the
                // last row. With five rows, deleting index 1 reselects index 1 and deleting index
                // 4 reselects index 3.
                int requeryIdx = currentIdx < ReportNotes.Count
                    ? currentIdx
                    : ReportNotes.Count - 1;

                // OnNoteRowSelected also resets the snapshot and editability for the newly
                // selected row.
                OnNoteRowSelected(requeryIdx);
            }
            else
            {
                SelectedRowIndex = -1;
                NotesContent = "";
                NoteDate = DateTime.Today.ToString("dd-MM-yyyy");
                IsNotesEditable = true;   // No notes left -> editable
                IsDateEditable = true;
                // Snapshot — no notes left, nothing to compare
                _originalNotesContent = "";
                // The date snapshot is "" while NoteDate shows today's date. In this state
                // hasUnsavedChanges reports a date change, but quitNote only asks when a row is
                // selected or note text has been typed, so it does not prompt.
                _originalNoteDate     = "";
            }

            NotesChanged?.Invoke(this, EventArgs.Empty);
            RequestFocusGrid?.Invoke(this, EventArgs.Empty);
        }

        private void quitNote()
        {
            // When a note is selected or a new note has text, and the user may edit, ask before discarding changes
            if (SelectedRowIndex >= 0 || !string.IsNullOrWhiteSpace(NotesContent))
            {
                // A prompt needs three things: a selected row or typed text, add rights, and
                // hasUnsavedChanges returning true. Otherwise the panel closes at once.
                bool canAdd = isAddView() || isSuperUser();
                if (canAdd)
                {
                    // Check if there are unsaved changes
                    if (hasUnsavedChanges())
                    {
                        IsUnsavedConfirmVisible = true;
                        return;
                    }
                }
            }

            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // Checks if there are unsaved changes in the notes text
        private bool hasUnsavedChanges()
        {
            // A locked note can hold no edits, so it never prompts, whatever the boxes show.
            if (!_isNotesEditable) return false;

            // Compare against original database-loaded values.
            bool notesModified = !string.Equals(
                NotesContent     ?? "",
                _originalNotesContent ?? "",
                StringComparison.Ordinal);
            // Ordinal comparison without trimming, so adding only a trailing space to the original
            // text counts as a change.
            bool dateModified  = !string.Equals(
                NoteDate         ?? "",
                _originalNoteDate    ?? "",
                StringComparison.Ordinal);

            return notesModified || dateModified;
        }

        // User confirmed discard unsaved changes
        private void confirmDiscard()
        {
            IsUnsavedConfirmVisible = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        // User cancelled discard - stay on page
        private void cancelDiscard()
        {
            // Focus returns to the notes box only when the text differs from its snapshot; a
            // change to the date alone leaves focus where it is.
            IsUnsavedConfirmVisible = false;
            // Re-focus the Notes TextBox so user can continue editing
            if (!string.Equals(NotesContent ?? "", _originalNotesContent ?? "", StringComparison.Ordinal)) // Notes were modified
                RequestFocusNotes?.Invoke(this, EventArgs.Empty);
        }

        // ----------------------------------------------------------------------
        // Data access helpers
        // ----------------------------------------------------------------------
        private void loadNotesInternal()
        {
            // Cleared before the query, so on any error the list stays empty and nothing is
            // reported.
            ReportNotes.Clear();
            try
            {
                var repo  = ServiceRegistry.Resolve<IGSTRepository>();
                // Notes are fetched by _noteRepID and the current financial year's Year.
                var notes = repo.loadReportNotes(_noteRepID, CompSettings.CurFY.Year);

                foreach (var n in notes)
                {
                    int yearPart = n.FinYear.Year;
                    // Year Y becomes Y, a spaced hyphen, then (Y+1) modulo 100 padded to two
                    // digits; a year ending in 99 therefore shows 00 after the hyphen.
                    string finYearStr = yearPart.ToString() + " - " + ((yearPart + 1) % 100).ToString("D2");
                    // Null user names and descriptions become empty strings, so ownership
                    // comparisons and the bound text never see null.
                    ReportNotes.Add(new ReportNoteItem
                    {
                        NoteID      = n.NoteID,
                        FeededDate  = n.Date,
                        FeededFY    = finYearStr, // e.g. "2024 - 25"
                        FinYearDate = n.FinYear,
                        UserName    = n.UserName ?? "",
                        Description = n.Description ?? ""
                    });
                }
            }
            catch (Exception)
            {
                // Ignore errors
            }
        }

        // ----------------------------------------------------------------------
        //  INotifyPropertyChanged
        // ----------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Returns false and raises nothing when the value is equal under the type's default
        /// comparer; setters use the return value to run side effects only on a real change.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }


    // ── ReportNoteItem ────────────────────────────────────────────────────────

    /// <summary>
    /// POCO for one row in the Notes DataGrid.
    /// </summary>
    public class ReportNoteItem : INotifyPropertyChanged
    {
        /// <summary>
        /// One grid row, with the same setProperty pattern as the view model. FeededFY is the
        /// display string built by loadNotesInternal, while FinYearDate keeps the date used for the
        /// year checks.
        /// </summary>
        private long _noteID;
        private DateTime _feededDate;
        private string _feededFY;
        private DateTime _finYearDate;
        private string _userName;
        private string _description;

        public long NoteID
        {
            get => _noteID;
            set => setProperty(ref _noteID, value);
        }

        public DateTime FeededDate
        {
            get => _feededDate;
            set => setProperty(ref _feededDate, value);
        }

        public string FeededFY
        {
            get => _feededFY;
            set => setProperty(ref _feededFY, value);
        }

        public DateTime FinYearDate
        {
            get => _finYearDate;
            set => setProperty(ref _finYearDate, value);
        }

        public string UserName
        {
            get => _userName;
            set => setProperty(ref _userName, value);
        }

        public string Description
        {
            get => _description;
            set => setProperty(ref _description, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }
    }
}
