using Controller.Authorization.AuthServices;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Approval Configuration form.
    /// Handles Master Approval and Voucher Approval configuration.
    /// </summary>
    public class frmConfigAuthorisationViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Private Fields
        private string titleText;
        private string footnoteText;

        private readonly RelayCommand saveCommand;
        private readonly RelayCommand closeCommand;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor with AuthorisationMode parameter.
        /// </summary>
        /// <param name="mode">AuthorisationMode.Voucher or AuthorisationMode.Master</param>
        public frmConfigAuthorisationViewModel(AuthorisationMode mode)
        {
            Mode = mode;

            // Set title and footnote based on mode
            TitleText = mode == AuthorisationMode.Voucher ? "Voucher Approval" : "Master Approval";
            // Any mode that is not Voucher is treated as Master for the title and footnote.
            FootnoteText = mode == AuthorisationMode.Voucher
                ? "* Allow Printing / Email / SMS / Barcode of Unapproved Vch"
                : "* Allow Transactions for Unapproved Masters.";

            // Initialize commands
            saveCommand = new RelayCommand(_ => executeSave());
            closeCommand = new RelayCommand(_ => executeClose());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Copies the title once; later TitleText changes do not update the top bar.
                    TitleText                 = TitleText,
                    UsedForListing            = false,
                    ShowStarButton            = false,
                    BackCommandSource         = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource             = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand               = new RelayCommand(backCmdExecute),
                }
            };
        }
        #endregion

        #region Properties

        /// <summary>
        /// Current authorisation mode (Voucher or Master).
        /// Read-only because mode is set in constructor.
        /// </summary>
        public AuthorisationMode Mode { get; }

        /// <summary>
        /// Title text shown at top of form (e.g., "Voucher Approval" or "Master Approval").
        /// </summary>
        public string TitleText
        {
            get => titleText;
            set
            {
                if (titleText != value)
                {
                    titleText = value;
                    onPropertyChanged(nameof(TitleText));
                }
            }
        }

        /// <summary>
        /// Footnote text shown at bottom (e.g., "* Allow Printing..." or "* Allow Transactions...").
        /// </summary>
        public string FootnoteText
        {
            get => footnoteText;
            set
            {
                if (footnoteText != value)
                {
                    footnoteText = value;
                    onPropertyChanged(nameof(FootnoteText));
                }
            }
        }
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        #endregion
        #region Commands

        /// <summary>
        /// Command to save settings.
        /// Runs PersistHandler when set; otherwise shows success and closes.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand => saveCommand;
        /// <summary>
        /// A public field the opening screen can set to save the settings itself; its result is
        /// ignored and the form does not close.
        /// </summary>
        public Func<bool> PersistHandler;

        /// <summary>
        /// Command to close without saving.
        /// </summary>
        public System.Windows.Input.ICommand CloseCommand => closeCommand;

        /// <summary>
        /// Event raised when form should close.
        /// </summary>
        public event EventHandler CloseRequested;

        #endregion

        #region Command Handlers

        private void executeSave()
        {
            // Prefer the caller-supplied handler.
            if (PersistHandler != null)
            {
                // With a handler set, no success message is shown and CloseRequested is not
                // raised.
                PersistHandler();
                return;
            }

            // Without a handler nothing is stored; the success message only closes the form when
            // dismissed.
            PopupService.Instance.ShowSuccess(
                TitleText,
                "Settings saved successfully.",
                () => CloseRequested?.Invoke(this, EventArgs.Empty));
        }

        private void executeClose()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        void backCmdExecute(object obj)
        {
            NavigationService.Instance.GoBack(); //Go Back
        }
        #region Popup infra
        private bool isPopupOpen;
        public bool IsPopupOpen
        {
            get => isPopupOpen;
            set { if (isPopupOpen != value) { isPopupOpen = value; onPropertyChanged(nameof(IsPopupOpen)); } }
        }
        private Page currentPopupPage;
        public Page CurrentPopupPage
        {
            get => currentPopupPage;
            set { if (currentPopupPage != value) { currentPopupPage = value; onPropertyChanged(nameof(CurrentPopupPage)); } }
        }
        public void OpenPopup(Page page) { CurrentPopupPage = page; IsPopupOpen = true; }
        public void ClosePopup() { IsPopupOpen = false; CurrentPopupPage = null; }
        #endregion

        #endregion

        #region IDataErrorInfo
        public string Error => null;
        /// <summary>
        /// No field is ever reported invalid, so validation never blocks this form.
        /// </summary>
        public string this[string columnName] => null;
        #endregion

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
