/*
 * Backs a form that edits one item's critical stock levels. It holds quantity and day values as
 * strings for binding, plus a list of MC-wise levels. Callers construct it with a mode flag, which
 * ShouldUseMCMode can supply, and then call SetItemDTO to load the item's values; AfterSetItemDTO
 * fires once loading is done. On save, BeforeSave lets subscribers set ValidationFailed. If
 * validation passes, the strings are parsed back into the same ItemDTO object and RequestClose is
 * raised. Popup mode hides the top bar, and Back then closes through RequestClose instead of
 * navigating the main frame.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for frmItemCriticalLevels — the level-editing form for an item.
    /// Manages qty values and day values for critical level / MC-wise critical level.
    /// </summary>
    public class frmItemCriticalLevelsViewModel : ViewModelBase
    {
        #region Private Fields
        /// <summary>
        /// Holds the DTO given to SetItemDTO. executeSave writes its results back into this same
        /// object, so the caller sees them through its own reference. While it is null, a save only
        /// sets IsConfirmed and closes.
        /// </summary>
        private ItemDTO _itemDTO;
        private bool _isPopupMode;
        private bool _isMCMode;
        /// <summary>
        /// Quantity and day fields are kept as strings so bound text boxes can hold any text; they
        /// are only parsed in executeSave.
        /// </summary>
        private string _minLevelQty;
        private string _reorderLevelQty;
        private string _maxLevelQty;
        private string _minLevelDays;
        private string _reorderLevelDays;
        private string _maxLevelDays;
        #endregion

        #region Events
        public event EventHandler RequestClose;
        /// <summary>
        /// Raised at the start of executeSave; a handler sets ValidationFailed to true to stop the
        /// save.
        /// </summary>
        public event EventHandler BeforeSave;
        public event EventHandler AfterSetItemDTO;
        #endregion

        #region Properties
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// True only after a save that passed validation; Back in popup mode and a failed
        /// validation both set it to false.
        /// </summary>
        public bool IsConfirmed { get; private set; }
        /// <summary>
        /// executeSave resets this to false before raising BeforeSave, so a failure flagged on an
        /// earlier attempt does not block a later one.
        /// </summary>
        public bool ValidationFailed { get; set; }

        /// <summary>
        /// Returns the MC-wise critical levels list.
        /// </summary>
        public List<MCWiseCriticalInfo> MCWiseCriticalLevels => _mcWiseCriticalLevels;

        /// <summary>
        /// Determines whether the form should be shown in MC-wise mode.
        /// MC-wise mode: MultiGodown=true AND more than one active MC exists.
        /// Non-MC mode: MultiGodown=false OR only one active MC (initial/default state).
        /// </summary>
        public static bool ShouldUseMCMode()
        {
            // With MultiGodown off, the result is false whatever the MC count.
            if (!CompSettings.MultiGodown)
                return false;

            var mcCount = MasterHelper.IfSingleMC();
            // If there is only one or zero active MC, MC-wise mode is not needed
            // because the MC dimension adds no value over the Non-MC aggregate.
            if (mcCount)
                return false;

            return true;
        }

        public bool IsPopupMode
        {
            get { return _isPopupMode; }
            set
            {
                _isPopupMode = value;
                OnPropertyChanged(nameof(IsPopupMode));
                // ShowTopBar is derived from IsPopupMode and has no setter, so it must be notified
                // here or its visibility binding would not refresh.
                OnPropertyChanged(nameof(ShowTopBar));
            }
        }

        public bool ShowTopBar => !IsPopupMode;

        public bool IsMCMode
        {
            get { return _isMCMode; }
            set
            {
                _isMCMode = value;
                OnPropertyChanged(nameof(IsMCMode));
                // FormWidth, IsNonMCMode and FormTitle all derive from IsMCMode and have no
                // setters, so each one is raised here for bindings to refresh.
                OnPropertyChanged(nameof(FormWidth));
                OnPropertyChanged(nameof(IsNonMCMode));
                OnPropertyChanged(nameof(FormTitle));
            }
        }

        /// <summary>
        /// Dynamic form width based on mode.
        /// MC mode: 1050px. Non-MC: 550px.
        /// </summary>
        public double FormWidth => IsMCMode ? 1050 : 550;

        /// <summary>
        /// Inverse of IsMCMode.
        /// </summary>
        public bool IsNonMCMode => !IsMCMode;

        /// <summary>
        /// Dynamic title based on mode.
        /// </summary>
        public string FormTitle => IsMCMode ? "Define WH-wise Critical Level !!" : "Define Critical Levels";

        public string MinLevelQty
        {
            get { return _minLevelQty; }
            set { _minLevelQty = value; OnPropertyChanged(); }
        }

        public string ReorderLevelQty
        {
            get { return _reorderLevelQty; }
            set { _reorderLevelQty = value; OnPropertyChanged(); }
        }

        public string MaxLevelQty
        {
            get { return _maxLevelQty; }
            set { _maxLevelQty = value; OnPropertyChanged(); }
        }

        public string MinLevelDays
        {
            get { return _minLevelDays; }
            set { _minLevelDays = value; OnPropertyChanged(); }
        }

        public string ReorderLevelDays
        {
            get { return _reorderLevelDays; }
            set { _reorderLevelDays = value; OnPropertyChanged(); }
        }

        public string MaxLevelDays
        {
            get { return _maxLevelDays; }
            set { _maxLevelDays = value; OnPropertyChanged(); }
        }
        #endregion

        #region Commands
        public ICommand SaveCommand { get; }
        #endregion

        #region MC-wise State
        private List<MCWiseCriticalInfo> _mcWiseCriticalLevels = new List<MCWiseCriticalInfo>();
        #endregion

        #region Constructor
        /// <summary>
        /// Defaults to MC mode when no argument is given; ShouldUseMCMode() can be passed to choose
        /// the mode from settings.
        /// </summary>
        public frmItemCriticalLevelsViewModel(bool isMCMode = true)
        {
            // Set before the top menu is built, because TitleText copies FormTitle only once.
            // Changing IsMCMode later updates FormTitle but not this menu's title.
            IsMCMode = isMCMode;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = FormTitle,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBack)
                }
            };

            // Initialize commands
            SaveCommand = new RelayCommand(executeSave);

            // Set defaults
            initializeDefaults();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize default values for qty and day fields.
        /// </summary>
        private void initializeDefaults()
        {
            // The "F" format with QtyDecimal fixes the number of decimals, e.g. QtyDecimal 3 gives
            // "0.000" (the decimal separator follows the current culture).
            MinLevelQty = 0.0.ToString($"F{CompSettings.QtyDecimal}");
            ReorderLevelQty = 0.0.ToString($"F{CompSettings.QtyDecimal}");
            MaxLevelQty = 0.0.ToString($"F{CompSettings.QtyDecimal}");
            MinLevelDays = "0";
            ReorderLevelDays = "0";
            MaxLevelDays = "0";
        }

        /// <summary>
        /// Set the ItemDTO and populate existing values.
        /// </summary>
        public void SetItemDTO(ItemDTO dto)
        {
            _itemDTO = dto;
            // Quantities use the same fixed-decimal format as the defaults, e.g. 12.5 with
            // QtyDecimal 2 becomes "12.50"; days are shown as plain integers.
            MinLevelQty = dto.MinimumLevel.ToString($"F{CompSettings.QtyDecimal}");
            ReorderLevelQty = dto.ReorderLevel.ToString($"F{CompSettings.QtyDecimal}");
            MaxLevelQty = dto.MaximumLevel.ToString($"F{CompSettings.QtyDecimal}");
            MinLevelDays = dto.MinimumDays.ToString();
            ReorderLevelDays = dto.ReorderDays.ToString();
            MaxLevelDays = dto.MaximumDays.ToString();

            // Populate MC-wise levels
            _mcWiseCriticalLevels.Clear();
            // A null or empty source list leaves the MC-wise list empty.
            if (dto.MCWiseCriticalLevel != null && dto.MCWiseCriticalLevel.Count > 0)
            {
                foreach (var mcInfo in dto.MCWiseCriticalLevel)
                {
                    _mcWiseCriticalLevels.Add(new MCWiseCriticalInfo
                    {
                        MCNameCL = mcInfo.MCNameCL,
                        MinimumLevelMCWise = mcInfo.MinimumLevelMCWise,
                        ReorderLevelMCWise = mcInfo.ReorderLevelMCWise,
                        MaximumLevelMCWise = mcInfo.MaximumLevelMCWise,
                        MinimumDaysMCWise = mcInfo.MinimumDaysMCWise,
                        ReorderDaysMCWise = mcInfo.ReorderDaysMCWise,
                        MaximumDaysMCWise = mcInfo.MaximumDaysMCWise,
                        tmpMCCode = mcInfo.tmpMCCode
                    });
                }
            }

            // Fires only after every field and the list are filled, so handlers see complete
            // values.
            AfterSetItemDTO?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set MC-wise critical levels.
        /// </summary>
        public void SetMCWiseCriticalLevels(List<MCWiseCriticalInfo> mcLevels)
        {
            // Null becomes an empty list so later reads and the copy in executeSave never meet
            // null. A non-null list is kept by reference, not copied.
            _mcWiseCriticalLevels = mcLevels ?? new List<MCWiseCriticalInfo>();
        }

        private void executeBack()
        {
            // In popup mode, Back acts as a cancel: IsConfirmed becomes false and the owner is
            // asked to close the popup.
            if (IsPopupMode)
            {
                IsConfirmed = false;
                RequestClose?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Outside popup mode, the main window's frame goes back one page; if there is no back
            // entry or the main window is another type, nothing happens.
            var mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            if (mainWindow != null && mainWindow.MainFrame.NavigationService.CanGoBack)
            {
                mainWindow.MainFrame.NavigationService.GoBack();
            }
        }

        private void executeSave()
        {
            ValidationFailed = false;

            // Let subscribers validate before the values are applied
            BeforeSave?.Invoke(this, EventArgs.Empty);

            // Returns before any DTO change, so a failed validation leaves the item untouched.
            if (ValidationFailed)
            {
                IsConfirmed = false;
                return;
            }

            IsConfirmed = true;

            // Update the ItemDTO with the entered values
            if (_itemDTO != null)
            {
                // Set to true on every confirmed save, even when all entered values are zero.
                _itemDTO.CriticalLevels = true;
                // Text that fails to parse becomes 0, e.g. "abc" or an empty box saves
                // MinimumLevel as 0; parsing uses the current culture.
                _itemDTO.MinimumLevel = double.TryParse(MinLevelQty, out double minLvl) ? minLvl : 0;
                _itemDTO.ReorderLevel = double.TryParse(ReorderLevelQty, out double reorderLvl) ? reorderLvl : 0;
                _itemDTO.MaximumLevel = double.TryParse(MaxLevelQty, out double maxLvl) ? maxLvl : 0;
                _itemDTO.MinimumDays = int.TryParse(MinLevelDays, out int minDays) ? minDays : 0;
                _itemDTO.ReorderDays = int.TryParse(ReorderLevelDays, out int reorderDays) ? reorderDays : 0;
                _itemDTO.MaximumDays = int.TryParse(MaxLevelDays, out int maxDays) ? maxDays : 0;
                // A new list holding the same entry objects, so the DTO no longer shares the list
                // object with this view model, though it does share the entries.
                _itemDTO.MCWiseCriticalLevel = new List<MCWiseCriticalInfo>(_mcWiseCriticalLevels);
            }

            // Both branches raise RequestClose; only the non-popup path first shows a success
            // message.
            if (IsPopupMode)
            {
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                PopupService.Instance.ShowSuccess(
                    "Set Critical Level",
                    "Critical levels saved successfully.",
                    null);

                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
