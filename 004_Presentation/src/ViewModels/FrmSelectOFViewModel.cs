/*
 * Backs a "select from database" dialog that can run as a page or as a popup. A caller creates it,
 * may call InitializeData to set the record types and title, and subscribes to RequestClose. OK
 * resolves SelectedValue from the selection, the search text or the control text, then raises
 * RequestClose so the host can close and read it. Delete asks for confirmation through
 * PopupService and then removes the selected entry with MasterService, using the record types set
 * earlier. Back prefers RequestClose and falls back to page navigation or closing the window.
 */
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;

namespace Presentation.ViewModels
{
    public class FrmSelectOFViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// The host subscribes to this to close the dialog. While any handler is attached, Back
        /// closes through it instead of navigating.
        /// </summary>
        public event EventHandler? RequestClose;

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string searchText = null!;
        public string SearchText
        {
            get => searchText;
            set { searchText = value; onPropertyChanged("SearchText"); }
        }

        private string searchHint = null!;
        public string SearchHint
        {
            get => searchHint;
            set { searchHint = value; onPropertyChanged("SearchHint"); }
        }

        private bool isPopupOpen;
        public bool IsPopupOpen
        {
            get => isPopupOpen;
            set { isPopupOpen = value; onPropertyChanged("IsPopupOpen"); }
        }

        private object? selectedResult;
        public object? SelectedResult
        {
            get => selectedResult;
            set { selectedResult = value; onPropertyChanged("SelectedResult"); }
        }

        /// <summary>
        /// Written only by executeOkCommand, so the host should read it after RequestClose fires.
        /// </summary>
        public string? SelectedValue { get; private set; }
        /// <summary>
        /// Supplied by the host to read the control's current text. It is used only when the
        /// selection and SearchText both give an empty value.
        /// </summary>
        public Func<string>? GetTextFromControl { get; set; }

        public int MaxElmt { get; set; } = 5; // default 5
        public bool ShowListAtStartup { get; set; } = true;

        public int RecType { get; set; }
        public int RecType1 { get; set; }
        public int RecType2 { get; set; }
        public long RecType3 { get; set; }
        public int MasterType { get; set; }
        public int MaxChar { get; set; }

        private bool _isPopupMode;
        /// <summary>
        /// ShowTopBar is computed from this field, so its change is announced here too; without
        /// that second notification, bindings to ShowTopBar would stay stale.
        /// </summary>
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set
            {
                _isPopupMode = value;
                onPropertyChanged("IsPopupMode");
                onPropertyChanged("ShowTopBar");
            }
        }

        public bool ShowTopBar => !_isPopupMode;

        private string _titleText = "Select from Database";
        public string TitleText
        {
            get => _titleText;
            set
            {
                _titleText = value;
                onPropertyChanged("TitleText");
            }
        }

        /// <summary>
        /// r1, r2 and r3 are the keys Delete later passes to MasterService. The hint always
        /// replaces SearchHint, even when it is blank. The title changes only for a non-blank hint:
        /// for example, "Party" becomes "Select Party". That title is also copied into the first
        /// top-bar entry, which keeps its own TitleText.
        /// </summary>
        public void InitializeData(int r1, int r2, long r3, string hint)
        {
            RecType1 = r1;
            RecType2 = r2;
            RecType3 = r3;
            SearchHint = hint;

            if (!string.IsNullOrWhiteSpace(hint))
            {
                TitleText = "Select " + hint;
                // TopMenu has a public setter, so it may have been replaced or emptied before this
                // runs.
                if (TopMenu != null && TopMenu.Count > 0)
                {
                    TopMenu[0].TitleText = TitleText;
                }
            }
        }

        public ICommand OkCommand { get; }
        public ICommand DeleteCommand { get; }

        public FrmSelectOFViewModel()
        {
            // Starting from an empty string lets OK fall through to the control text when nothing
            // is chosen or typed.
            SearchText = "";
            SearchHint = "Search...";
            OkCommand = new RelayCommand(executeOkCommand);
            DeleteCommand = new RelayCommand(executeDeleteCommand);

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Select from Database",
            UsedForListing = false,
            StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        /// <summary>
        /// Priority is the selected result's text, then SearchText, then the control's text. For
        /// example, with no selection, SearchText "" and control text "ABC", SelectedValue ends up
        /// "ABC". The control is read every time, even when its text is not used.
        /// </summary>
        private void executeOkCommand(object? obj)
        {
            string typedText = GetTextFromControl?.Invoke() ?? "";
            SelectedValue = SelectedResult?.ToString() ?? SearchText;
            if (string.IsNullOrEmpty(SelectedValue))
            {
                SelectedValue = typedText;
            }
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void executeDeleteCommand(object? obj)
        {
            // Without a selection there is nothing to delete, so no confirmation is shown.
            if (SelectedResult == null)
                return;

            PopupService.Instance.ShowMessage(MessageBoxType.Warning, "Confirm Delete", "Are you sure you want to delete this entry?", "Yes", "No",
                () =>
                {
                    // This runs only after "Yes". It reads SelectedResult at that moment, so the
                    // name deleted is whatever is selected then.
                    try
                    {
                        MasterService MasterService = new MasterService();
                        string nameToDelete = SelectedResult.ToString()!;
                        MasterService.deleteFromHelp2(RecType1, RecType2, RecType3, nameToDelete);
                        PopupService.Instance.ShowSuccess("Info", "Entry deleted successfully.");
                    }
                    catch (Exception ex)
                    {
                        // A failed delete is reported in a popup instead of being thrown out of
                        // the callback.
                        PopupService.Instance.ShowError("Error", "Error deleting entry: " + ex.Message);
                    }
                },
                () => { }
            );
        }

        /// <summary>
        /// Once any RequestClose handler exists, the host decides how to close and no navigation is
        /// attempted. Otherwise this behaves like a page back button: it goes back in the history
        /// when it can, and closes the containing window if not.
        /// </summary>
        private void executeBackCommand(object? obj)
        {
            if (RequestClose != null)
            {
                RequestClose.Invoke(this, EventArgs.Empty);
                return;
            }
            if (obj is DependencyObject depObj)
            {
                System.Windows.Navigation.NavigationService? navService = System.Windows.Navigation.NavigationService.GetNavigationService(depObj);
                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                }
                else
                {
                    Window window = Window.GetWindow(depObj);
                    if (window != null)
                    {
                        window.Close();
                    }
                }
            }
        }

        public string? Error => null;
        public string? this[string columnName] => null;
    }
}
