/*
 * Backs a notes editor around one Notes string, loaded either from an ItemDTO's MasterNotes or
 * from a plain string. Two popup flags steer OK independently: the constructor's readonly
 * isPopupMode is checked first and hands a NotesData snapshot to SaveRequested subscribers.
 * Otherwise OK writes the notes back into the held ItemDTO and sets IsConfirmed. Then, if the
 * settable IsPopupMode is true, it raises RequestClose; if not, it shows a success popup and
 * navigates back. Back looks only at IsPopupMode.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class NotesData
    {
        public string Notes { get; set; }
    }

    public class FrmNotesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private bool isShowingMessage = false;
        private readonly int mode;
        private readonly string oldName;
        private readonly bool isPopupMode;
        /// <summary>
        /// Held by reference, so executeOk writes MasterNotes straight into the caller's object.
        /// </summary>
        private ItemDTO _itemDTO;
        /// <summary>
        /// Independent of the constructor's isPopupMode. Only IsPopupMode drives RequestClose and
        /// executeBack.
        /// </summary>
        private bool _isPopupMode;
        private int maxCharPerLine;
        private bool isReadOnly;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public event EventHandler RequestClose;

        public bool IsPopupMode
        {
            get => _isPopupMode;
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set { _isPopupMode = value; OnPropertyChanged(nameof(IsPopupMode)); }
        }

        /// <summary>
        /// Becomes true after a non-popup OK and is reset to false by Back in IsPopupMode. The
        /// constructor-popup OK path leaves it unchanged.
        /// </summary>
        public bool IsConfirmed { get; private set; }

        public event EventHandler<NotesData> SaveRequested;
        public event EventHandler CloseRequested;

        /// <summary>
        /// Parameterless construction sets the constructor popup flag, so OK raises SaveRequested
        /// and never touches an ItemDTO.
        /// </summary>
        public FrmNotesViewModel() : this(0, "", true) { }

        private string notes = "";

        public FrmNotesViewModel(int mode, string name = "", bool isPopup = false)
        {
            this.mode = mode;
            oldName = name;
            isPopupMode = isPopup;

            OkCommand = new RelayCommand(executeOk);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Notes",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };
        }

        public void SetItemDTO(ItemDTO dto)
        {
            _itemDTO = dto;
            // Dereferences dto without a check, so a null argument throws a
            // NullReferenceException. Null notes become an empty string.
            Notes = dto.MasterNotes ?? "";
        }

        public void SetData(string notes)
        {
            Notes = notes ?? "";
        }

        // ── Properties ──────────────────────────────────────────────────────
        
        public string Notes
        {
            get => notes;
            // No equality check here, so each set raises PropertyChanged.
            set { notes = value; OnPropertyChanged(nameof(Notes)); }
        }

        public int MaxCharPerLine
        {
            get => maxCharPerLine;
            set { maxCharPerLine = value; OnPropertyChanged(nameof(MaxCharPerLine)); }
        }

        public bool IsReadOnly
        {
            get => isReadOnly;
            set { isReadOnly = value; OnPropertyChanged(nameof(IsReadOnly)); }
        }

        // ── Commands ─────────────────────────────────────────────────────────
        public ICommand OkCommand { get; }

        private void executeOk(object obj)
        {
            // Checks the constructor flag before IsPopupMode, so in this mode IsConfirmed and the
            // ItemDTO are left alone.
            if (isPopupMode)
            {
                SaveRequested?.Invoke(this, new NotesData
                {
                    Notes = this.Notes
                });
                return;
            }

            if (!isShowingMessage)
            {
                IsConfirmed = true;
                // The write-back happens before RequestClose, so a listener reading the ItemDTO
                // already sees the edited notes.
                if (_itemDTO != null) _itemDTO.MasterNotes = Notes;

                if (IsPopupMode)
                {
                    RequestClose?.Invoke(this, EventArgs.Empty);
                    return;
                }
                isShowingMessage = true;
                PopupService.Instance.ShowSuccess("Success", "Notes saved successfully.");
                isShowingMessage = false;
                // IsPopupMode is false on this path, so executeBack takes its navigation branch.
                executeBack(obj);
            }
        }

        // ── Back ─────────────────────────────────────────────────────────────
        private void executeBack(object obj)
        {
            if (IsPopupMode)
            {
                // Clearing the flag lets a RequestClose listener tell Back apart from OK.
                IsConfirmed = false;
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Runs after the current dispatcher work. It goes back in the frame when possible,
            // otherwise closes the window holding obj, and does nothing if obj is not a
            // DependencyObject.
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (obj is DependencyObject current)
                {
                    System.Windows.Navigation.NavigationService nav = System.Windows.Navigation.NavigationService.GetNavigationService(current);
                    if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }

                    Window win = Window.GetWindow(current);
                    win?.Close();
                }
            }, DispatcherPriority.Background);
        }

        // ── INotifyPropertyChanged ───────────────────────────────────────────
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        // ── IDataErrorInfo ────────────────────────────────────────────────────
        public string Error => null;
        /// <summary>
        /// The Notes case sets no message, so this indexer returns null for every column and notes
        /// never show a validation error.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                switch (columnName)
                {
                    case nameof(Notes):
                        break;
                }
                return result;
            }
        }
    }
}
