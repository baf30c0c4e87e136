/*
 * A WPF page that hosts a report-options control and binds to itself. F2, the control's apply
 * event and the OK command all run one guarded apply path; Escape, the top-bar back button and
 * Cancel all run the cancel path. Apply copies the control's data, saves the options through the
 * view model, optionally awaits a custom action, and then reports true through the completion
 * callback. Cancel reports false and navigates back if it can. The view model can call
 * ResetCompletedState to allow another apply after a finished one.
 */
using Presentation.Commands;
using Presentation.Services;
using Presentation.ViewModels;
using Presentation.ViewModels.Reports;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptionsPage : Page, System.ComponentModel.INotifyPropertyChanged
    {
        #region Fields

        private readonly RepOptionsViewModel _repOptionsVM;
        private readonly Action<bool> _onComplete;
        private string _statusMessage;
        private bool _isPopupOverlayOpen;
        private Page _currentPopupPage;
        /// <summary>
        /// Set only while OnApply runs, including across its await, so a second F2 or click during
        /// that time is ignored.
        /// </summary>
        private bool _isProcessingOk;
        /// <summary>
        /// Set after a successful apply and blocks further applies until Page_Loaded or
        /// ResetCompletedState clears it.
        /// </summary>
        private bool _completed;

        #endregion

        #region Properties

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string Title => _repOptionsVM?.RepOpt?.Caption ?? "Report Options";

        public int RepID => _repOptionsVM?.RepID ?? 0;

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        public string StatusMessage
        {
            get => _statusMessage;
            // IsProcessing is derived from this field, so its change is raised here too: "Working"
            // makes it true, while null or "" makes it false.
            set
            {
                _statusMessage = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsProcessing));
            }
        }

        public bool IsProcessing => !string.IsNullOrEmpty(_statusMessage);

        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set { _isPopupOverlayOpen = value; OnPropertyChanged(); }
        }

        public Page CurrentPopupPage
        {
            get => _currentPopupPage;
            set { _currentPopupPage = value; OnPropertyChanged(); }
        }

        public void OpenPopup(Page page) { CurrentPopupPage = page; IsPopupOverlayOpen = true; }
        /// <summary>
        /// The overlay is hidden before its page is cleared, so the visible popup never shows empty
        /// content.
        /// </summary>
        public void ClosePopup() { IsPopupOverlayOpen = false; CurrentPopupPage = null; }

        #endregion

        #region Constructor

        public frmRepOptionsPage(RepOptionsViewModel repOptionsVM, Action<bool> onComplete = null)
        {
            _repOptionsVM = repOptionsVM;
            _onComplete = onComplete;

            OkCommand = new RelayCommand(_ => OnApply());
            CancelCommand = new RelayCommand(_ => OnCancel());

            InitializeComponent();
            ThemeManager.Attach(this);
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Title is read once here, so a later caption change in the view model does
                    // not update the top-bar text.
                    TitleText = Title,
                    UsedForListing = false,
                    StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    BackCommand = new RelayCommand(_ => OnCancel())
                }
            };

            DataContext = this;
            RepOptionsControl.SetViewModel(_repOptionsVM);
            RepOptionsControl.ApplyClicked += RepOptionsControl_ApplyClicked;
            // The view model calls this when its processing finishes, which clears _completed so
            // the page can apply again.
            _repOptionsVM.OnProcessingComplete = ResetCompletedState;
            Loaded += Page_Loaded;
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Both guards reset on every load, so navigating back to this page re-enables apply.
            _completed = false;
            _isProcessingOk = false;
            Focusable = true;
            FocusVisualStyle = null;
            Keyboard.Focus(this);
        }

        #endregion

        #region Event Handlers

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // This runs in the preview (tunnelling) phase, so F2 and Escape are handled before
            // focused child controls receive them.
            if (e.Key == Key.F2) { OnApply(); e.Handled = true; }
            else if (e.Key == Key.Escape) { OnCancel(); e.Handled = true; }
            base.OnPreviewKeyDown(e);
        }

        private void RepOptionsControl_ApplyClicked(object sender, EventArgs e) => OnApply();

        #endregion

        #region Methods

        public void ResetCompletedState() { _completed = false; }

        private async void OnApply()
        {
            // This guard drops re-entrant calls and calls made after a completed apply.
            if (_isProcessingOk || _completed) return;

            _isProcessingOk = true;
            try
            {
                // A false result with an empty message aborts silently with no popup; finally
                // still clears the processing flag.
                if (!RepOptionsControl.copyData(out string err, out int id))
                {
                    if (!string.IsNullOrEmpty(err))
                        PopupService.Instance.ShowMessage(MessageBoxType.Warning, "Validation Error", err);
                    return;
                }
                _repOptionsVM?.SaveCurrentOptions();

                if (_repOptionsVM?.RepOpt?.CustomAction == true)
                {
                    bool ok = await _repOptionsVM.ExecuteCustomAction();
                    // If the custom action fails, the page stays open and the callback is not
                    // invoked.
                    if (!ok) return;
                }

                _completed = true;
                _onComplete?.Invoke(true);
            }
            catch (Exception ex) { PopupService.Instance.ShowError("Error", ex.Message); }
            finally { _isProcessingOk = false; }
        }

        private void OnCancel()
        {
            // The callback fires even when there is no page to go back to.
            _onComplete?.Invoke(false);
            if (Services.NavigationService.Instance.CanGoBack) Services.NavigationService.Instance.GoBack();
        }

        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
        {
            // If the popup hosts a text-input page, it is first told to close with a false result
            // before the overlay is hidden.
            if (PopupFrame?.Content is Page p && p.DataContext is frmGetTextViewModel vm) vm.FireRequestClose(false);
            ClosePopup();
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        #endregion
    }
}
