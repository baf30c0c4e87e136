/*
 * Backs a mobile user listing screen. RefreshData loads users through MobileUserHelper, filters
 * them by the search term, and wraps each DTO in a selectable row item. The header checkbox, the
 * tri-state IsAllSelected and SelectedCount are kept in step with the row selections. Single and
 * bulk deletes choose a cloud-sync or mobile delete by RecType and reload the list after any
 * success. Editing and creating users are raised as events for the view, back navigation goes
 * through NavigationService, and the constructor builds only the commands and the top menu, so
 * RefreshData must be called to fill the list.
 */
using Controller;
using Controller.DTOs;
using Controller.Helpers;
using Heimdall;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmMobileUserListingViewModel : ViewModelBase
    {
        private string _titleText = "Mobile User Listing";
        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        /// <summary>
        /// Raised by OpenUserCommand with the clicked row's UserName.
        /// </summary>
        public event Action<string> UserEditRequested;
        public event Action CreateUserRequested;

        // Row item for each mobile user
        public class MobileUserRowItem : INotifyPropertyChanged
        {
            private bool _isSelected;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// The display properties read straight from this DTO and raise no change
            /// notifications; only IsSelected notifies.
            /// </summary>
            private readonly MobileUserListItemDTO _dto;

            public MobileUserRowItem(MobileUserListItemDTO dto)
            {
                _dto = dto;
            }

            public string UserName => _dto.UserName;
            public int RecType => _dto.RecType;
            public string RecTypeDisplay => _dto.RecTypeDisplay;

            /// <summary>
            /// Notifies only on a real change; RowItem_PropertyChanged listens for this to update
            /// the header and the count.
            /// </summary>
            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    if (_isSelected != value)
                    {
                        _isSelected = value;
                        OnPropertyChanged(nameof(IsSelected));
                    }
                }
            }

            protected void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// RefreshData clears and refills this collection in place; only rows it adds get the
        /// selection handler attached.
        /// </summary>
        private ObservableCollection<MobileUserRowItem> _viewList = new ObservableCollection<MobileUserRowItem>();
        public ObservableCollection<MobileUserRowItem> ViewList
        {
            get => _viewList;
            set => SetProperty(ref _viewList, value);
        }

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        private string _searchTerm = "";
        public string SearchTerm
        {
            get => _searchTerm;
            set
            {
                // Each change reported by SetProperty reloads every user from MobileUserHelper and
                // filters again, rather than filtering the rows already shown.
                if (SetProperty(ref _searchTerm, value))
                    RefreshData();
            }
        }

        // Selection tracking
        private int _selectedCount = 0;
        public int SelectedCount
        {
            get => _selectedCount;
            private set
            {
                // ShowBulkActions is derived from the count, so it needs its own notification
                // whenever the count changes.
                if (SetProperty(ref _selectedCount, value))
                    OnPropertyChanged(nameof(ShowBulkActions));
            }
        }

        /// <summary>
        /// For example, 2 selected rows give Visible and 0 give Collapsed.
        /// </summary>
        public Visibility ShowBulkActions => SelectedCount > 0 ? Visibility.Visible : Visibility.Collapsed;

        private bool _isHeaderChecked = false;
        public bool IsHeaderChecked
        {
            get => _isHeaderChecked;
            set
            {
                // A change from the view pushes the value to every row. UpdateHeaderSelectAllState
                // writes the backing field directly, so syncing the header from the rows never
                // calls SelectAll again.
                if (SetProperty(ref _isHeaderChecked, value))
                    SelectAll(_isHeaderChecked);
            }
        }

        /// <summary>
        /// True while SelectAll sets rows in bulk, so each row change skips recomputing; SelectAll
        /// recomputes once when it finishes.
        /// </summary>
        private bool _suppressSelectionChanged = false;

        /// <summary>
        /// True when every row is selected, false when none are or the list is empty, and null when
        /// mixed; 3 rows with 1 selected give null.
        /// </summary>
        public bool? IsAllSelected
        {
            get
            {
                if (!ViewList.Any()) return false;
                bool allSelected = ViewList.All(i => i.IsSelected);
                bool noneSelected = ViewList.All(i => !i.IsSelected);
                return allSelected ? true : noneSelected ? false : (bool?)null;
            }
        }

        // Top menu
        private ObservableCollection<TopBarMenuMasterViewModel> _topMenu;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu
        {
            get => _topMenu;
            set => SetProperty(ref _topMenu, value);
        }

        // Commands
        public ICommand SelectAllCommand { get; }
        public ICommand OpenUserCommand { get; }
        public ICommand DeleteUserCommand { get; }
        public ICommand DeleteSelectedCommand { get; }
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;
        public event Action<int> StartBulkProgress;
        public event Action<int> UpdateBulkProgress;
        public ICommand CreateUserCommand { get; }
        public ICommand QuitCommand { get; }

        public FrmMobileUserListingViewModel()
        {
            SelectAllCommand = new RelayCommand(_ =>
            {
                // A mixed or empty selection selects every row; only a full selection clears them.
                if (IsAllSelected == true)
                    SelectAll(false);
                else
                    SelectAll(true);
            });

            OpenUserCommand = new RelayCommand(param =>
            {
                if (param is MobileUserRowItem item)
                    UserEditRequested?.Invoke(item.UserName);
            });

            // Expects the row item as the command parameter; any other parameter is ignored.
            DeleteUserCommand = new RelayCommand(deleteUser);

            DeleteSelectedCommand = new RelayCommand(_ => deleteSelectedUsers());

            CreateUserCommand = new RelayCommand(_ => CreateUserRequested?.Invoke());

            QuitCommand = new RelayCommand(_ => executeBackCommand(null));

            // The title is copied once here, so later TitleText changes do not reach the menu
            // item.
            InitializeTopMenu(TitleText);
        }

        private void InitializeTopMenu(string title)
        {
            // Header menu setup
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = title,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        void executeBackCommand(object obj) => NavigationService.Instance.GoBack();

        /// <summary>
        /// Runs synchronously on the calling thread; the bulk delete calls it through the
        /// dispatcher.
        /// </summary>
        public void RefreshData()
        {
            IsLoading = true;
            try
            {
                string message = "";
                var allData = MobileUserHelper.GetAllMobileUsers(ref message);

                // A non-empty message counts as failure, and the list keeps its previous rows.
                if (!string.IsNullOrEmpty(message))
                {
                    PopupService.Instance.ShowError("Error", message);
                    IsLoading = false;
                    return;
                }

                // Filter by search
                if (!string.IsNullOrWhiteSpace(SearchTerm))
                    allData = allData.Where(u => u.UserName.ToLower().Contains(SearchTerm.ToLower())).ToList();

                // The search is a case-insensitive substring match on UserName, so "ad" matches
                // "Admin". Rows are rebuilt from scratch, and each new row is subscribed so its
                // selection updates the header and the count.
                ViewList.Clear();
                foreach (var dto in allData)
                {
                    var rowItem = new MobileUserRowItem(dto);
                    rowItem.PropertyChanged += RowItem_PropertyChanged;
                    ViewList.Add(rowItem);
                }

                // New rows start unselected, so this clears the header and sets SelectedCount to
                // 0.
                UpdateHeaderSelectAllState();
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", ex.Message);
            }
            finally
            {
                // Resets IsLoading after success, after a caught exception, and after the early
                // return above.
                IsLoading = false;
            }
        }

        /// <summary>
        /// The flag around the loop makes the recomputation happen once instead of once per row.
        /// </summary>
        private void SelectAll(bool selected)
        {
            _suppressSelectionChanged = true;
            foreach (var item in ViewList)
                item.IsSelected = selected;
            _suppressSelectionChanged = false;

            UpdateHeaderSelectAllState();
        }

        private void RowItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MobileUserRowItem.IsSelected) && !_suppressSelectionChanged)
                UpdateHeaderSelectAllState();
        }

        /// <summary>
        /// Keeps the header, IsAllSelected and SelectedCount consistent with the rows.
        /// </summary>
        private void UpdateHeaderSelectAllState()
        {
            if (ViewList.Count == 0)
            {
                // On an empty list the header is cleared.
                _isHeaderChecked = false;
                // On an empty list this notifies even if the header was already false.
                OnPropertyChanged(nameof(IsHeaderChecked));
            }
            else
            {
                var allSelected = ViewList.All(x => x.IsSelected);
                if (_isHeaderChecked != allSelected)
                {
                    _isHeaderChecked = allSelected;
                    OnPropertyChanged(nameof(IsHeaderChecked));
                }
            }

            OnPropertyChanged(nameof(IsAllSelected));
            SelectedCount = ViewList.Count(x => x.IsSelected);
        }

        private void deleteUser(object obj)
        {
            if (obj is MobileUserRowItem item)
            {
                string message = "";
                bool result = false;

                // Rows with RecType 1 go to DeleteCloudSyncUser and all others to
                // DeleteMobileUser; the bulk delete uses the same split.
                if (item.RecType == 1)
                    result = MobileUserHelper.DeleteCloudSyncUser(item.UserName, ref message);
                else
                    result = MobileUserHelper.DeleteMobileUser(item.UserName, ref message);

                if (result)
                {
                    PopupService.Instance.ShowSuccess("Success", $"{item.UserName} deleted successfully.");
                    // Reloads only on success; a failure leaves the rows and the selection
                    // unchanged.
                    RefreshData();
                }
                else
                {
                    PopupService.Instance.ShowError("Error", message);
                }
            }
        }

        private void deleteSelectedUsers()
        {
            // The selection is captured before the dialog opens, so the rows deleted are those
            // selected when the command ran.
            var selectedItems = ViewList.Where(x => x.IsSelected).ToList();
            if (!selectedItems.Any()) return;

            int count = selectedItems.Count;
            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Delete Users",
                $"Are you sure you want to delete {count} selected user(s)?",
                "Yes",
                "No",
                result =>
                {
                    // Only a result of 1 goes ahead; any other result does nothing.
                    if (result == 1)
                    {
                        StartBulkProgress?.Invoke(count);
                        // The deletes run on a thread-pool task. UpdateBulkProgress is raised on
                        // that background thread with the running count, so its handlers run there
                        // too.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            int successCount = 0;
                            var failedItems = new List<string>();
                            int progress = 0;
                            foreach (var item in selectedItems)
                            {
                                string message = "";
                                bool deleted = false;
                                if (item.RecType == 1)
                                    deleted = MobileUserHelper.DeleteCloudSyncUser(item.UserName, ref message);
                                else
                                    deleted = MobileUserHelper.DeleteMobileUser(item.UserName, ref message);

                                // A failure does not stop the loop. For example, 5 selected with 2
                                // failing gives a success popup for 3 and an error listing the two
                                // names.
                                if (deleted) successCount++;
                                else failedItems.Add(item.UserName);

                                progress++;
                                UpdateBulkProgress?.Invoke(progress);
                            }

                            // Back on the UI thread it closes the progress, reports results and
                            // reloads, because RefreshData changes ViewList and shows popups.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                CompleteProgressRequested?.Invoke();
                                if (successCount > 0)
                                {
                                    PopupService.Instance.ShowSuccess("Success", $"{successCount} user(s) deleted successfully.");
                                    RefreshData();
                                }
                                if (failedItems.Any())
                                {
                                    PopupService.Instance.ShowError("Error", $"Failed to delete: {string.Join(", ", failedItems)}");
                                }
                            });
                        }).ContinueWith(t =>
                        {
                            // Runs only when the task faulted, meaning an exception escaped the
                            // loop or the dispatcher call. It closes the progress and shows the
                            // base exception's message; deletions that already succeeded are not
                            // reported.
                            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                            {
                                CompleteProgressRequested?.Invoke();
                                PopupService.Instance.ShowError("Error", t.Exception?.GetBaseException().Message);
                            });
                        }, System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
                    }
                });
        }
    }
}
