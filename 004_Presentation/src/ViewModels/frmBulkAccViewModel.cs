using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels.Reports;
using Presentation.Views;

namespace Presentation.ViewModels
{
    public partial class frmBulkAccViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>Raised when the form should close (back button or a clean save).</summary>
        public event EventHandler RequestClose;
        #region -------------------- Constructor
        /// <summary>
        /// Starts with an empty AccountList and the date prefilled from CompSettings.CurFY when it
        /// is set. The filter selection is carried over from the last form open through the static
        /// _last* fields.
        /// </summary>
        public frmBulkAccViewModel()
        {
            // Created before anything else, so that loadItems, applyFilter and the stamping
            // handlers never see a null collection.
            AccountList = new ObservableCollection<BulkAccRow>();

            // Default to the active Financial Year start date.
            if (CompSettings.CurFY > DateTime.MinValue)
                EffectiveDate = CompSettings.CurFY.ToString("dd-MM-yyyy");

            // Bootstrap the guard so committing the unchanged default date
            // doesn't trigger a reload.
            _oldCommittedEffectiveDate = _effectiveDate;

            // Commands are wired here, before the view binds; replacing them later raises no
            // change notification.
            SaveCommand = new RelayCommand(save);
            FilterCommand = new RelayCommand(filter);
            UpdateAllHSNCommand = new RelayCommand(updateAllHSN);
            UpdateAllTaxCategoryCommand = new RelayCommand(updateAllTaxCategory);

            // TopMenu has to exist before TitleText is assigned below, because the TitleText
            // setter mirrors its value into TopMenu[0].
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Bulk HSN / Tax Category",
                    UsedForListing = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backExecute)
                }
            };
            // Assigned after TopMenu so the setter pushes the same text into the top bar entry.
            // The equality guard makes repeating the same title a no-op.
            TitleText = "Bulk HSN / Tax Category";
        }

        /// <summary>
        /// The only close path that skips save. The host decides what RequestClose means; no
        /// unsaved-change check is made here.
        /// </summary>
        private void backExecute(object parameter)
        {
            RequestClose?.Invoke(this, EventArgs.Empty);
        }
        #endregion

        #region -------------------- Rows

        /// <summary>
        /// A grid row. Save compares the trimmed grid text with OriginalHSN and OriginalTaxCategory
        /// using ordinal comparison. A row whose only change is case still counts as changed; a row
        /// whose only change is surrounding spaces does not.
        /// </summary>
        public class BulkAccRow
        {
            public string Name { get; set; }
            public string HSNCode { get; set; }
            public string TaxCategory { get; set; }
            // Captured at load time so save can do a diff (skip rows the user didn't touch).
            public string OriginalHSN { get; set; }
            public string OriginalTaxCategory { get; set; }
        }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public ObservableCollection<BulkAccRow> AccountList { get; set; }

        #endregion

        #region -------------------- Top title

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set
            {
                if (_titleText == value) return;
                _titleText = value;
                onPropertyChanged();
                // The Count check covers calls made before TopMenu is filled. Only the first menu
                // entry carries the title.
                if (TopMenu != null && TopMenu.Count > 0)
                    TopMenu[0].TitleText = value;
            }
        }

        /// <summary>
        /// Only "Y" turns on date-wise HSN; any other value, including null, means off. This flag
        /// drives IsHSNDateVisible, the as-of lookup at load, and the wef branch in save.
        /// </summary>
        private string _updateDateWiseHSN = "N";
        public string UpdateDateWiseHSN
        {
            get => _updateDateWiseHSN;
            set
            {
                if (_updateDateWiseHSN == value) return;
                _updateDateWiseHSN = value;
                onPropertyChanged();
                // IsHSNDateVisible is computed from this field, so it needs its own notification
                // or the date entry will not show or hide.
                onPropertyChanged(nameof(IsHSNDateVisible));
            }
        }
        public bool IsHSNDateVisible => _updateDateWiseHSN == "Y";
        #endregion

        #region -------------------- Effective Date

        // Prefilled with CompSettings.CurFY in the constructor.
        private string _effectiveDate;
        /// <summary>
        /// Kept as text in dd-MM-yyyy. It is parsed only through tryParseEffectiveDate, which means
        /// an unparseable value simply turns the date-wise behaviour off at load time.
        /// </summary>
        public string EffectiveDate
        {
            get => _effectiveDate;
            set
            {
                if (_effectiveDate == value) return;
                _effectiveDate = value;
                onPropertyChanged();
                // No immediate side effect: reloading happens in
                // onEffectiveDateCommitted() once the entry is committed.
            }
        }

        #endregion

        #region -------------------- Default values

        private string _defaultHSN;
        public string DefaultHSN
        {
            get => _defaultHSN;
            set
            {
                if (_defaultHSN == value) return;
                _defaultHSN = value;
                onPropertyChanged();
            }
        }

        private string _defaultTaxCategory;
        public string DefaultTaxCategory
        {
            get => _defaultTaxCategory;
            set
            {
                if (_defaultTaxCategory == value) return;
                _defaultTaxCategory = value;
                onPropertyChanged();
            }
        }

        #endregion

        #region -------------------- Filter (display only)

        private string _filterColumn;
        public string FilterColumn
        {
            get => _filterColumn;
            set
            {
                if (_filterColumn == value) return;
                _filterColumn = value;
                onPropertyChanged();
            }
        }

        private string _filterValue;
        public string FilterValue
        {
            get => _filterValue;
            set
            {
                if (_filterValue == value) return;
                _filterValue = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// These initialisers read the static _last* fields, so each new form opens with the range
        /// chosen in the previous one. They are only set again in ApplyFromRepOptions.
        /// </summary>
        public string FilterItemRange { get; private set; } = _lastFilterItemRange;
        public string FilterItemGroupName { get; private set; } = _lastFilterItemGroupName;
        public string FilterItemName { get; private set; } = _lastFilterItemName;
        #endregion

        #region -------------------- Commands

        public ICommand SaveCommand { get; private set; }
        public ICommand FilterCommand { get; private set; }
        public ICommand UpdateAllHSNCommand { get; private set; }
        public ICommand UpdateAllTaxCategoryCommand { get; private set; }
        #endregion

        #region -------------------- Host hooks (row stamping + grid access)

        /// <summary>
        /// Host hooks that push a stamped value into the live grid cells. Save reads GetGridText
        /// when it is wired, so without these hooks the stamped values could be lost.
        /// </summary>
        public Action<string> ApplyHSNToAllRows { get; set; }
        public Action<string> ApplyTaxCategoryToAllRows { get; set; }

        /// <summary>Reads the current cell text for (rowIndex, columnIndex). Returns
        /// null if the host hasn't wired it yet. Used by save to read post-edit values
        /// from the live grid cells (the binding to AccountList row hasn't necessarily
        /// pushed by the time save commits).</summary>
        public Func<int, int, string> GetGridText { get; set; }

        /// <summary>Tells the host to commit any in-flight cell editor (so text
        /// reads return post-edit values). Called at the start of save.</summary>
        public Action CommitGridEdits { get; set; }

        /// <summary>
        /// applyFilter, clearFilter and onEffectiveDateCommitted all do nothing while this is null,
        /// so the host must set it before filtering will work.
        /// </summary>
        public Action RefreshGrid { get; set; }

        // ---------- Save progress ----------

        private bool _isSaveInProgress;
        public bool IsSaveInProgress
        {
            get => _isSaveInProgress;
            private set
            {
                if (_isSaveInProgress == value) return;
                _isSaveInProgress = value;
                onPropertyChanged();
            }
        }

        private bool _abortRequested;
        /// <summary>
        /// Only sets a flag. The save loop checks it once per row, so the row currently being
        /// written still completes.
        /// </summary>
        public void RequestAbort()
        {
            _abortRequested = true;
        }

        // ---------- Load progress ----------

        /// <summary>True while the list-load thread is running its DB pass.</summary>
        public bool IsLoadInProgress { get; private set; }

        // ---------- Loading overlay ----------

        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading == value) return;
                _isLoading = value;
                onPropertyChanged();
            }
        }

        private string _loadingMessage = "Loading items, please wait...";
        public string LoadingMessage
        {
            get => _loadingMessage;
            set
            {
                if (_loadingMessage == value) return;
                _loadingMessage = value;
                onPropertyChanged();
            }
        }

        /// <summary>Signals the host to start the time-based progress bar.</summary>
        public event Action<TimeSpan> StartLoadingProgress;

        /// <summary>Signals the host to jump the progress bar to a specific percentage.</summary>
        public event Action<int> UpdateLoadingProgress;

        /// <summary>Signals the host to stop the progress bar.</summary>
        public event Action CompleteLoadingProgress;

        /// <summary>
        /// Cancels an in-progress Load. Hides the overlay immediately, clears the
        /// flag so the still-running background work can't repopulate AccountList,
        /// and fires the completion progress event so the host timer stops.
        /// </summary>
        public void cancelLoad()
        {
            // Setting the flag first means the background thread's dispatcher callback sees it and
            // skips filling AccountList. buildItemList also checks it per item and stops early.
            _loadCancelled = true;
            IsLoadInProgress = false;
            CompleteLoadingProgress?.Invoke();
            IsLoading = false;
        }

        private bool _isPopupOpen;
        /// <summary>
        /// Gates the popup overlay in the window.
        /// </summary>
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set
            {
                if (_isPopupOpen == value) return;
                _isPopupOpen = value;
                onPropertyChanged();
            }
        }

        private object _popupPage;
        /// <summary>
        /// The page currently rendered inside the popup overlay. Null when the
        /// popup is closed.
        /// </summary>
        public object PopupPage
        {
            get => _popupPage;
            set
            {
                if (_popupPage == value) return;
                _popupPage = value;
                onPropertyChanged();
            }
        }

        private string _popupTitle;
        public string PopupTitle
        {
            get => _popupTitle;
            set
            {
                if (_popupTitle == value) return;
                _popupTitle = value;
                onPropertyChanged();
            }
        }
        #endregion

        #region -------------------- Privates / processing state

        /// <summary>
        /// volatile because cancelLoad writes it on the UI thread while buildItemList reads it on
        /// the load thread.
        /// </summary>
        private volatile bool _loadCancelled;
        /// <summary>
        /// Last effective date that triggered a reload. It starts equal to the default date so
        /// committing the untouched default does not reload.
        /// </summary>
        private string _oldCommittedEffectiveDate;
        private RepOptionsViewModel _repOptionsVM;

        /// <summary>
        /// Static, so these values are shared by every instance for the whole process lifetime.
        /// "ALL" is the first-run default.
        /// </summary>
        private static string _lastFilterItemRange = "ALL";
        private static string _lastFilterItemGroupName = "";
        private static string _lastFilterItemName = "";
        #endregion

        #region -------------------- Implement INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region -------------------- Implement IDataErrorInfo

        public string Error => null;

        /// <summary>
        /// Only DefaultHSN is validated. A blank value is accepted; otherwise the trimmed value
        /// must be 2 to 8 digits, so "12" passes and "1", "123456789" or "12A" fail. Save repeats
        /// the same rule for each edited row.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(DefaultHSN):
                        if (!string.IsNullOrWhiteSpace(DefaultHSN))
                        {
                            string trimmedHSN = DefaultHSN.Trim();
                            if (!System.Text.RegularExpressions.Regex.IsMatch(trimmedHSN, "^\\d+$"))
                                return "HSN/SAC should be numeric.";
                            if (trimmedHSN.Length < 2 || trimmedHSN.Length > 8)
                                return "HSN/SAC must be 2-8 digits.";
                        }
                        break;
                }
                return null;
            }
        }
        #endregion
    }
}
