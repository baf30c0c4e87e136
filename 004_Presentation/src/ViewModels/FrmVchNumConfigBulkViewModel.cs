/*
 * Backs a WPF screen that edits voucher numbering settings for many voucher series at once, one
 * grid row per series. loadList decides from the user session whether the user may pick a series
 * group, and then fills either the group list or the grid. loadConfigForGroup and the two showData
 * helpers feed series codes into loadAndAddConfigItemsBatch, which builds VchNumConfigItem rows on
 * the UI thread. Saving takes a snapshot of the rows, validates and writes them on a worker task
 * through the numbering service, and then runs dependent-config updates back on the UI thread.
 * VoucherTypeNodeViewModel is a separate bindable tree node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Core;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmVchNumConfigBulkViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The two repositories come from ServiceRegistry, while the three service fields below are
        /// created directly in the constructor, so only the repositories follow registry
        /// configuration.
        /// </summary>
        private readonly IMasterServiceRepository _masterRepository;
        private readonly IVchSeriesConfigRepository _vchSeriesRepository;
        private readonly Controller.Services.VoucherNumberingService _voucherNumberingService;
        private readonly Controller.Services.VchSeriesConfigService _vchSeriesService;
        private readonly Controller.Services.TranServices _tranServices;

        /// <summary>
        /// Holds a single header entry built by initializeTopMenu; its back button raises
        /// BackRequested.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public event EventHandler BackRequested;
        /// <summary>
        /// Raised only after saveRec reports success and the dependent-config pass over modifiable
        /// rows has finished.
        /// </summary>
        public event EventHandler SaveSuccessful;
        
        // Returns true if user can see all series groups (is super user or system-wide user with group 'ALL')
        private bool _isSuperUserMode;
        public bool IsSuperUserMode
        {
            get { return _isSuperUserMode; }
            set
            {
                if (_isSuperUserMode != value)
                {
                    _isSuperUserMode = value;
                    OnPropertyChanged(nameof(IsSuperUserMode));
                }
            }
        }

        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        /// <summary>
        /// Starts true and is set by loadList for each session case; it is false whenever the grid
        /// is locked to one group or to all series.
        /// </summary>
        private bool _isGroupSelectionEnabled = true;
        public bool IsGroupSelectionEnabled
        {
            get { return _isGroupSelectionEnabled; }
            set
            {
                if (_isGroupSelectionEnabled != value)
                {
                    _isGroupSelectionEnabled = value;
                    OnPropertyChanged(nameof(IsGroupSelectionEnabled));
                }
            }
        }

        /// <summary>
        /// Set to true at the start of loadList and loadConfigForGroup and reset in their finally
        /// blocks, so it drops back to false even after an error.
        /// </summary>
        private bool _isLoading;
        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (_isLoading != value)
                {
                    _isLoading = value;
                    OnPropertyChanged(nameof(IsLoading));
                }
            }
        }

        /// <summary>
        /// Holds 0 to 100, written from saveRec through the dispatcher and reset to 0 before and
        /// after each save.
        /// </summary>
        private int _saveProgress;
        public int SaveProgress
        {
            get => _saveProgress;
            set
            {
                if (_saveProgress != value)
                {
                    _saveProgress = value;
                    OnPropertyChanged(nameof(SaveProgress));
                }
            }
        }

        private bool _isSaving;
        public bool IsSaving
        {
            get => _isSaving;
            set
            {
                if (_isSaving != value)
                {
                    _isSaving = value;
                    OnPropertyChanged(nameof(IsSaving));
                }
            }
        }

        private bool _isVchSeriesGroupPopupOpen;
        public bool IsVchSeriesGroupPopupOpen
        {
            get => _isVchSeriesGroupPopupOpen;
            set
            {
                if (_isVchSeriesGroupPopupOpen != value)
                {
                    _isVchSeriesGroupPopupOpen = value;
                    OnPropertyChanged(nameof(IsVchSeriesGroupPopupOpen));
                }
            }
        }

        private string _selectedVchSeriesGroup;
        /// <summary>
        /// Starts at 25, but the constructor replaces it with the value read from the master
        /// repository.
        /// </summary>
        private int MAX_ROW_INGRID = 25; 
        /// <summary>
        /// Runs synchronously on the creating thread, including the database read for the grid
        /// size; a null result from getMaxElmtInGrid would throw here and abort construction.
        /// </summary>
        public FrmVchNumConfigBulkViewModel()
        {
            // Retrieve services from ServiceRegistry
            _masterRepository = ServiceRegistry.Resolve<IMasterServiceRepository>();
            _vchSeriesRepository = ServiceRegistry.Resolve<IVchSeriesConfigRepository>();

            // Initialize services directly
            _voucherNumberingService = new VoucherNumberingService();
            _vchSeriesService = new VchSeriesConfigService();
            _tranServices = new TranServices();

            // Load the max items per grid from database (default row count)
            MaxElmtInGridDTO maxElementInGrid = _masterRepository.getMaxElmtInGrid();
            MAX_ROW_INGRID = maxElementInGrid.MaxItem;

            VchSeriesGroupList = new ObservableCollection<string>();
            ConfigItems = new ObservableCollection<VchNumConfigItem>();

            initializeTopMenu();
            
            // The command's enabled state comes from canSave, which depends on ConfigItems and
            // IsSaving.
            SaveCommand = new RelayCommand(
                param => save(),
                param => canSave()
            );
        }

        /// <summary>
        /// Images load from relative asset paths; only BackCommand is wired here, so the star and
        /// settings icons carry no command.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Voucher Numbering Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(executeBackCommand)
                }
            };
        }

        private void executeBackCommand(object parameter)
        {
            BackRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The setter only stores the value and notifies; it does not load rows, so a caller must
        /// call loadConfigForGroup for the chosen name.
        /// </summary>
        public string SelectedVchSeriesGroup
        {
            get => _selectedVchSeriesGroup;
            set
            {
                if (_selectedVchSeriesGroup != value)
                {
                    _selectedVchSeriesGroup = value;
                    OnPropertyChanged(nameof(SelectedVchSeriesGroup));
                }
            }
        }

        public ObservableCollection<string> VchSeriesGroupList { get; set; }
        public ObservableCollection<VchNumConfigItem> ConfigItems { get; set; }

        public ICommand SaveCommand { get; }

        #region Methods

        /// <summary>
        /// Must be called on the UI thread because it sets Mouse.OverrideCursor before starting the
        /// worker thread. The worker reads the session and the user's group code, and then does all
        /// collection work, repository calls and grid loading inside one Dispatcher.Invoke. The
        /// wait cursor and IsLoading are cleared in the finally block.
        /// </summary>
        public void loadList()
        {
            IsLoading = true;
            Mouse.OverrideCursor = Cursors.Wait;

            var thread = new Thread(() =>
            {
                try
                {
                    // reset isLoading 
                    Application.Current.Dispatcher.Invoke(() => {
                        IsLoading = true;
                    });

                    // A missing profile counts as not a super user.
                    bool isSuperUser = UserSession.userContext.profile != null && UserSession.userContext.profile.isSuperUser;
                    // The service result is cast to int; 0 is the only value treated as "no group"
                    // below.
                    int userGrpCode = (int)_voucherNumberingService.getVchSeriesGrpCodeForCurUser();

                    // Everything from here runs on the UI thread. This matters because the
                    // ObservableCollections are bound, and because showDataInGridForAll and
                    // showDataIngridForOne are also called from this block.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        VchSeriesGroupList.Clear();
                        ConfigItems.Clear();

                        // If user group code is 0 and user is not super user, check if series group list is empty
                        if (!isSuperUser && userGrpCode == 0)
                        {
                            var seriesGrpList = _masterRepository.getVchSeriesGroupList();
                            // When no groups exist, every series is loaded with selection
                            // disabled. For example, an empty list from getVchSeriesGroupList
                            // leads straight to showDataInGridForAll.
                            if (seriesGrpList == null || seriesGrpList.Count == 0)
                            {
                                // If no series group exists, user can still save with no series group
                                IsSuperUserMode = false;
                                IsGroupSelectionEnabled = false;
                                showDataInGridForAll();
                                ConfigDataLoaded?.Invoke(this, EventArgs.Empty);
                                // This return leaves only the dispatcher lambda; the finally block
                                // of the thread still runs and clears the loading state.
                                return;
                            }
                            else
                            {
                                // Super user mode - user can select different series groups
                                IsSuperUserMode = true;
                                IsGroupSelectionEnabled = true;
                                // The sentinel text must match the literal checked in
                                // loadConfigForGroup, because that literal selects the
                                // load-everything path.
                                VchSeriesGroupList.Add("-- ALL --");
                                foreach (var grp in seriesGrpList)
                                {
                                    VchSeriesGroupList.Add(grp.Name);
                                }
                            }
                        }
                        else if (!isSuperUser && userGrpCode > 0)
                        {
                            // Restricted user - series group is locked to their user group
                            IsSuperUserMode = false;
                            IsGroupSelectionEnabled = false;
                            // Loads the grid directly for the user's own group code, without the
                            // name lookup that loadConfigForGroup performs.
                            showDataIngridForOne(userGrpCode);
                            ConfigDataLoaded?.Invoke(this, EventArgs.Empty);
                            return;
                        }
                        else
                        {
                            // Super user mode - load all series groups
                            var seriesGrpList = _masterRepository.getVchSeriesGroupList();
                            if (seriesGrpList == null || seriesGrpList.Count == 0)
                            {
                                IsSuperUserMode = false;
                                IsGroupSelectionEnabled = false;
                                showDataInGridForAll();
                                ConfigDataLoaded?.Invoke(this, EventArgs.Empty);
                                return;
                            }
                            // Super user mode - user can select different series groups
                            IsSuperUserMode = true;
                            IsGroupSelectionEnabled = true;
                            VchSeriesGroupList.Add("-- ALL --");
                            foreach (var grp in seriesGrpList)
                            {
                                VchSeriesGroupList.Add(grp.Name);
                            }
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Runs on the worker thread, which matters for exceptions thrown outside the
                    // dispatcher lambda, such as a failure reading the user's group code.
                    PopupService.Instance.ShowError("Error", ex.Message);
                }
                finally
                {
                    Application.Current.Dispatcher.Invoke(() => {
                        IsLoading = false;
                        Mouse.OverrideCursor = null;
                    });
                }
            });

            thread.Start();
        }


        /// <summary>
        /// Load data into the grid to show voucher-series configuration for the selected group 'groupName'
        /// </summary>
        public void loadConfigForGroup(string groupName)
        {
            // May be called from any thread, since every collection change and event is marshalled
            // through Dispatcher.Invoke; when called on the UI thread, those invokes run inline.
            // Loading itself runs on the calling thread.
            try
            {
                // reset isLoading 
                Application.Current.Dispatcher.Invoke(() => {
                    IsLoading = true;
                    ConfigItems.Clear();
                });

                // The test matches only names made entirely of whitespace, such as "   ". Those
                // names get an info popup, while null or "" fall to the silent return below.
                if (!string.IsNullOrEmpty(groupName) && string.IsNullOrWhiteSpace(groupName))
                { 
                    PopupService.Instance.ShowInfo("Message", "No series group selected.");
                    // Raise event to complete grid loading on UI thread
                    Application.Current.Dispatcher.Invoke(() => { ConfigDataLoaded?.Invoke(this, EventArgs.Empty); });
                    return;
                }

                // Null or "" simply ends with an empty grid and still raises ConfigDataLoaded, so
                // listeners always learn that loading has ended.
                if (string.IsNullOrEmpty(groupName)) 
                {
                    // Raise event to complete grid loading on UI thread
                    Application.Current.Dispatcher.Invoke(() => { ConfigDataLoaded?.Invoke(this, EventArgs.Empty); });
                    return;
                }

                if (groupName == "-- ALL --")
                {
                    showDataInGridForAll();
                }
                else
                {
                    // 51 = voucher series group master category
                    if (_masterRepository.masterNameExists(MasterConstants.VCH_SERIES_GRP_MAST, groupName))
                    {
                        // The code is resolved by name, so a name that exists but maps to code 0
                        // leaves the grid empty, because showDataIngridForOne returns early on 0.
                        int groupCode = _masterRepository.getMasterCode(groupName, MasterConstants.VCH_SERIES_GRP_MAST);
                        showDataIngridForOne(groupCode);
                    }
                    else
                    {
                        // ConfigDataLoaded is still raised after this message, with an empty grid.
                        PopupService.Instance.FieldInvalidMsg("Invalid Voucher series Group.", "Invalid Data !");
                    }
                }

                // Raise event to complete grid loading on UI thread
                Application.Current.Dispatcher.Invoke(() => { ConfigDataLoaded?.Invoke(this, EventArgs.Empty); });
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error loading configuration: {ex.Message}");
            }
            finally
            {
                // Runs even after the early returns above, so IsLoading is always reset.
                Application.Current.Dispatcher.Invoke(() => {
                    IsLoading = false;
                });
            }
        }

        /// <summary>
        /// Raised through the dispatcher after every completed load path, including empty, invalid
        /// and locked-group loads, but not when loadConfigForGroup throws, nor in the
        /// group-selection branch of loadList.
        /// </summary>
        public event EventHandler ConfigDataLoaded;

        /// <summary>
        /// Code 0 means no group, and the grid is left as it is, which has already been cleared by
        /// the callers in this class.
        /// </summary>
        private void showDataIngridForOne(int code)
        {
            if (code == 0)
            {
                return;
            }

            try
            {
                // A null or empty code list adds no rows and shows no message.
                var seriesCol = _masterRepository.getVchSeriesCodeCol(code);
                if (seriesCol != null && seriesCol.Count > 0)
                {
                    loadAndAddConfigItemsBatch(seriesCol); // Load all at once
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error loading series for group: {ex.Message}");
            }
        }

        private void showDataInGridForAll()
        {
            try
            {
                // Each loaded series contributes its TmpCode as the series code that the batch
                // loader expects.
                List<int> seriesCol = _voucherNumberingService.loadAllVchSeries(true, 0)
                    .Select(s => s.TmpCode)
                    .ToList();
                
                loadAndAddConfigItemsBatch(seriesCol);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error loading all series: {ex.Message}");
            }
        }

        /// <summary>
        /// Batch load all config items at once
        /// </summary>
        private void loadAndAddConfigItemsBatch(List<int> seriesCodes)
        {
            // The loader works in three passes over the same code list. The first gathers series
            // info, the second gathers numbering configs, and the third builds the rows. A failure
            // for one code only shows a popup and skips that part, so the other codes still load.
            if (seriesCodes == null || seriesCodes.Count == 0)
                return;

            try
            {
                // Pre-load all series info and numbering configs in batch
                Dictionary<int, VchSeriesIDDTO> seriesDictionary = new Dictionary<int, VchSeriesIDDTO>();
                foreach (var code in seriesCodes)
                {
                    try
                    {
                        var series = _vchSeriesService.getVchSeriesByCode(code);
                        if (series != null)
                        {
                            // A null series leaves no entry, and the mapping pass then skips that
                            // code entirely.
                            seriesDictionary[code] = series;
                        }
                    }
                    catch (Exception ex)
                    {
                        PopupService.Instance.ShowError("Error", $"Error loading series info for code {code}: {ex.Message}");
                    }
                }

                // A failed load leaves no entry for that code, and a null result is stored as
                // null; in both cases the row falls back to the defaults built below.
                Dictionary<int, VoucherNumberingDTO> configDictionary = new Dictionary<int, VoucherNumberingDTO>();
                foreach (var code in seriesCodes)
                {
                    try
                    {
                        configDictionary[code] = _voucherNumberingService.load(code);
                    }
                    catch (Exception ex)
                    {
                        PopupService.Instance.ShowError("Error", $"Error loading numbering config for code {code}: {ex.Message}");
                    }
                }

                // Now map all items
                int slno = 0;
                foreach (var code in seriesCodes)
                {
                    try
                    {
                        if (!seriesDictionary.ContainsKey(code))
                            continue;

                        VchSeriesIDDTO seriesInfo = seriesDictionary[code];
                        if (!isVchTypeValidForNumbering(seriesInfo.VchType))
                            continue;

                        VoucherNumberingDTO numbering = configDictionary.ContainsKey(code) ? configDictionary[code] : null;
                        if (numbering == null)
                        {
                            // Defaults used when a series has no stored numbering. NumberingType 3
                            // makes the row "Not Required", and all text fields are empty rather
                            // than null.
                            numbering = new VoucherNumberingDTO
                            {
                                VSCode = code,
                                NumberingType = 3, // Default: Not Required
                                ReNumFrequency = 3,
                                StartingNo = 0,
                                FixNumLen = false,
                                NoOfDigits = 0,
                                EmbedDateAsPrefixSuffix = 0,
                                AutoEmbedFormat = 0,
                                Prefix = "",
                                Suffix = "",
                                PadChar = "",
                                EmbbededDateSeparator = ""
                            };
                        }

                        slno++;
                        var item = new VchNumConfigItem
                        {
                            SN = slno,
                            Code = code,
                            VchTypeCode = seriesInfo.VchType,
                            VchType = _tranServices.VchType2ShortName(seriesInfo.VchType, code, true),
                            Series = seriesInfo.SeriesName?.Length > 2 ? seriesInfo.SeriesName.Substring(2) : seriesInfo.SeriesName,
                            NumType = _voucherNumberingService.numTypeNum2Str(numbering.NumberingType),
                            RenumFreq = _voucherNumberingService.frequencyNum2Str(numbering.ReNumFrequency),
                            EmbedDateAs = _voucherNumberingService.embedDateNum2Str(numbering.EmbedDateAsPrefixSuffix),
                            Separator = numbering.EmbbededDateSeparator,
                            EmbedFormat = _voucherNumberingService.embedFormatNum2Str(numbering.AutoEmbedFormat),
                            Prefix = numbering.Prefix,
                            Suffix = numbering.Suffix,
                            // 1 = Auto numbering
                            StartingNo = (numbering.StartingNo <= 0 && numbering.NumberingType == 1) ? "1" : numbering.StartingNo.ToString(),
                            FixLength = numbering.FixNumLen ? "Y" : "N",
                            Length = numbering.NoOfDigits.ToString(),
                            PadChar = numbering.PadChar,
                            Renum = "N"
                        };

                        string errorMessage = "";
                        // The service fills errorMessage when it refuses a change; the flag is
                        // later copied into SaveItemData and decides whether saveRec writes this
                        // row at all.
                        item.CanBeModified = _voucherNumberingService.IsVchNumConfigCanBeModified(seriesInfo.VchType, code, ref errorMessage);
                        item.CantModifyMessage = errorMessage;
                        updateItemState(item, numbering.NumberingType);

                        // Marshal ConfigItems.Add to UI thread — ObservableCollection is not thread-safe
                        var finalItem = item;
                        // Dispatcher.Invoke blocks until the row is added, so rows keep the order
                        // of seriesCodes.
                        System.Windows.Application.Current.Dispatcher.Invoke(() => ConfigItems.Add(finalItem));
                    }
                    catch (Exception ex)
                    {
                        PopupService.Instance.ShowError("Error", $"Error mapping series {code}: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error loading config data: {ex.Message}");
            }
        }

        /// <summary>
        /// The ranges are inclusive. For example, types 6, 7 and 8 are rejected, 9 is accepted,
        /// types 28 through 32 are rejected, and 33 is accepted.
        /// </summary>
        private bool isVchTypeValidForNumbering(int vchType)
        {
            // Exclude Locked(6), IndentPO(7), NostroBook(8) and MemorandumVouchers(28 to 32)
            if ((vchType >= 6 && vchType <= 8) ||
                (vchType >= 28 && vchType <= 32))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any value other than 1, 2 or 3 leaves all three flags false. These are plain
        /// auto-properties, so setting them raises no change notification.
        /// </summary>
        private void updateItemState(VchNumConfigItem item, int numType)
        {
            // 1 = Auto, 2 = Manual, 3 = Not Required
            item.IsNumTypeManual = (numType == 2);
            item.IsNumTypeAuto = (numType == 1);
            item.IsNumTypeNotReq = (numType == 3);
        }

        private bool canSave()
        {
            // Enabled whenever rows exist and no save is running, even if none can be modified.
            // In that case saving writes nothing and still reports success.
            return ConfigItems.Count > 0 && !IsSaving;
        }

        /// <summary>
        /// Save items in 'ConfigItems' to database and perform validation.
        /// </summary>
        private async void save()
        {
            // The guard stops overlapping saves; canSave also disables the command while IsSaving
            // is true.
            if (IsSaving)
                return;

            // Sync any pending grid edits back into ConfigItems before reading
            OnSyncGridToItemsRequested?.Invoke(this, EventArgs.Empty);

            // Copy and clone ConfigItems to avoid UI collection modification issues
            List<SaveItemData> itemsData = new List<SaveItemData>();
            // The copy is taken on the UI thread, so the worker task reads plain strings and never
            // touches the bound items while the user may still edit them.
            for (int i = 0; i < ConfigItems.Count; i++)
            {
                var item = ConfigItems[i];
                itemsData.Add(new SaveItemData
                {
                    Index = i,
                    Code = item.Code,
                    VchType = item.VchType,
                    Series = item.Series,
                    NumType = item.NumType,
                    RenumFreq = item.RenumFreq,
                    EmbedDateAs = item.EmbedDateAs,
                    Separator = item.Separator,
                    EmbedFormat = item.EmbedFormat,
                    Prefix = item.Prefix,
                    Suffix = item.Suffix,
                    StartingNo = item.StartingNo,
                    FixLength = item.FixLength,
                    Length = item.Length,
                    PadChar = item.PadChar,
                    CanBeModified = item.CanBeModified
                });
            }

            IsSaving = true;
            SaveProgress = 0;
            // The await resumes on the WPF UI thread, so the post-processing below can show popups
            // and call the service directly.
            bool success = await Task.Run(() => saveRec(itemsData));
            IsSaving = false;
            SaveProgress = 0;

            // Because saveRec stops at the first failing row, rows written before that failure
            // stay saved even though this block is skipped.
            if (success)
            {
                PopupService.Instance.ShowSuccess("Success", "Voucher Numbering Configuration has been saved successfully.");

                // Now do post processing on main thread
                for (int i = 0; i < itemsData.Count; i++)
                {
                    var item = itemsData[i];
                    if (item.CanBeModified)
                    {
                        // We can use UpdateDependentVchNumTypeConfig directly
                        VoucherNumberingDTO dto = new VoucherNumberingDTO
                        {
                            VSCode = item.Code,
                            VchType = _tranServices.ShortName2VchType(item.VchType),
                            NumberingType = _voucherNumberingService.numTypeStr2Num(item.NumType),
                            RenumFlag = true
                        };
                        _voucherNumberingService.SetState(dto, true);
                        _voucherNumberingService.UpdateDependentVchNumTypeConfig(
                            (msg, title) => PopupService.Instance.AskYesNo(msg, title),
                            (title, msg) => PopupService.Instance.ShowError(title, msg),
                            (title, msg) => PopupService.Instance.ShowInfo(title, msg)
                        );
                    }
                }

                SaveSuccessful?.Invoke(this, EventArgs.Empty);
            }
        }

        // Event to request grid-to-item sync
        public event EventHandler OnSyncGridToItemsRequested;

        /// <summary>
        /// Validate and save each modifiable item through _voucherNumberingService.modify - runs on a background thread
        /// </summary>
        private bool saveRec(List<SaveItemData> items)
        {
            // The same error string is passed by ref to both service checks on every iteration,
            // and is only shown when a check fails.
            bool success = true;
            string error = "";

            try
            {
                int totalItems = items.Count;
                for (int i = 0; i < totalItems; i++)
                {
                    var item = items[i];

                    // Rows marked as not modifiable are skipped silently, do not advance
                    // SaveProgress and are not validated.
                    if (item.CanBeModified)
                    {
                        VoucherNumberingDTO dto = new VoucherNumberingDTO
                        {
                            VSCode = item.Code,
                            VchType = _tranServices.ShortName2VchType(item.VchType),
                            NumberingType = _voucherNumberingService.numTypeStr2Num(item.NumType),
                            ReNumFrequency = _voucherNumberingService.frequencyStr2Num(item.RenumFreq),
                            EmbedDateAsPrefixSuffix = _voucherNumberingService.embedDateStr2Num(item.EmbedDateAs),
                            EmbbededDateSeparator = item.Separator,
                            AutoEmbedFormat = _voucherNumberingService.embedFormatStr2Num(item.EmbedFormat),
                            Prefix = item.Prefix,
                            Suffix = item.Suffix,
                            StartingNo = parseStartingNo(item.StartingNo, _voucherNumberingService.numTypeStr2Num(item.NumType)),
                            FixNumLen = item.FixLength == "Y",
                            NoOfDigits = int.TryParse(item.Length, out int len) ? len : 0,
                            PadChar = item.PadChar
                        };

                        // When a stored config exists, only the grid-editable fields are copied
                        // onto it, and that object is saved instead. Stored fields not listed
                        // here, including its own VchType, are kept as they are rather than taken
                        // from the new DTO.
                        var currentConfig = _voucherNumberingService.load(item.Code);
                        if (currentConfig != null)
                        {
                            currentConfig.NumberingType = dto.NumberingType;
                            currentConfig.ReNumFrequency = dto.ReNumFrequency;
                            currentConfig.EmbedDateAsPrefixSuffix = dto.EmbedDateAsPrefixSuffix;
                            currentConfig.EmbbededDateSeparator = dto.EmbbededDateSeparator;
                            currentConfig.AutoEmbedFormat = dto.AutoEmbedFormat;
                            currentConfig.Prefix = dto.Prefix;
                            currentConfig.Suffix = dto.Suffix;
                            currentConfig.StartingNo = dto.StartingNo;
                            currentConfig.FixNumLen = dto.FixNumLen;
                            currentConfig.NoOfDigits = dto.NoOfDigits;
                            currentConfig.PadChar = dto.PadChar;
                            dto = currentConfig;
                        }
                        _voucherNumberingService.SetState(dto, true);

                        // Validate
                        if (!_voucherNumberingService.CanBeSaved(dto, ref error))
                        {
                            var capturedItem = item; var capturedError = error;
                            Application.Current.Dispatcher.Invoke(() =>
                                PopupService.Instance.FieldInvalidMsg("Series: " + capturedItem.Series + "\nError: " + capturedError, "Validation Error"));
                            success = false;
                            break;
                        }

                        // Save
                        if (!_voucherNumberingService.modify(dto, ref error))
                        {
                            var capturedItem2 = item; var capturedError2 = error;
                            Application.Current.Dispatcher.Invoke(() =>
                                PopupService.Instance.ShowError("Save Error", "Failed to save Series: " + capturedItem2.Series + "\nError: " + capturedError2));
                            success = false;
                            break;
                        }

                        // Marshal SaveProgress assignment to UI thread.
                        int progress = (i + 1) * 100 / totalItems;
                        // Invoke waits for the UI thread, so each row's progress is shown before
                        // the next row starts.
                        Application.Current.Dispatcher.Invoke<int>(() => SaveProgress = progress);
                    }
                }

                return success;
            }
            catch (Exception ex)
            {
                var capturedEx = ex;
                Application.Current.Dispatcher.Invoke(() =>
                    PopupService.Instance.ShowError("Error", "Error in Save: " + capturedEx.Message));
                return false;
            }
        }

        /// <summary>
        /// Blank text gives the default of 1 for Auto and 0 otherwise. "25" parses directly. "12.9"
        /// fails as a long, but parses as a decimal in a culture that uses '.' as the decimal mark,
        /// and the cast truncates it to 12. Text such as "abc" falls back to the default.
        /// </summary>
        private long parseStartingNo(string startingNoStr, int numType)
        {
            // 1 = Auto numbering
            if (string.IsNullOrWhiteSpace(startingNoStr))
                return numType == 1 ? 1 : 0;

            if (long.TryParse(startingNoStr, out long result))
                return result;

            if (decimal.TryParse(startingNoStr, out decimal decResult))
                return (long)decResult;

            return numType == 1 ? 1 : 0;
        }


        /// <summary>
        /// Data container for thread-safe item processing
        /// </summary>
        private class SaveItemData
        {
            public int Index { get; set; }
            public int Code { get; set; }
            public string VchType { get; set; }
            public string Series { get; set; }
            public string NumType { get; set; }
            public string RenumFreq { get; set; }
            public string EmbedDateAs { get; set; }
            public string Separator { get; set; }
            public string EmbedFormat { get; set; }
            public string Prefix { get; set; }
            public string Suffix { get; set; }
            public string StartingNo { get; set; }
            public string FixLength { get; set; }
            public string Length { get; set; }
            public string PadChar { get; set; }
            public bool CanBeModified { get; set; }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name only when it is omitted; the setters in this class pass
        /// nameof explicitly.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }

    /// <summary>
    /// One grid row. All text values are display strings that the numbering service converts to and
    /// from numbers. Each string setter raises PropertyChanged even when the value is unchanged.
    /// </summary>
    public class VchNumConfigItem : INotifyPropertyChanged
    {
        private int _sn;
        private string _vchType;
        private string _series;
        private string _numType;
        private string _renumFreq;
        private string _embedDateAs;
        private string _separator;
        private string _embedFormat;
        private string _prefix;
        private string _suffix;
        private string _startingNo;
        private string _fixLength;
        private string _length;
        private string _padChar;
        private string _renum;

        /// <summary>
        /// Plain auto-property without notification. It holds the series code used as the key for
        /// loading, validation and saving.
        /// </summary>
        public int Code { get; set; }

        public int SN
        {
            get => _sn;
            set { _sn = value; OnPropertyChanged(nameof(SN)); }
        }

        public string VchType
        {
            get => _vchType;
            set { _vchType = value; OnPropertyChanged(nameof(VchType)); }
        }

        public string Series
        {
            get => _series;
            set { _series = value; OnPropertyChanged(nameof(Series)); }
        }

        public string NumType
        {
            get => _numType;
            set { _numType = value; OnPropertyChanged(nameof(NumType)); }
        }

        public string RenumFreq
        {
            get => _renumFreq;
            set { _renumFreq = value; OnPropertyChanged(nameof(RenumFreq)); }
        }

        public string EmbedDateAs
        {
            get => _embedDateAs;
            set { _embedDateAs = value; OnPropertyChanged(nameof(EmbedDateAs)); }
        }

        public string Separator
        {
            get => _separator;
            set { _separator = value; OnPropertyChanged(nameof(Separator)); }
        }

        public string EmbedFormat
        {
            get => _embedFormat;
            set { _embedFormat = value; OnPropertyChanged(nameof(EmbedFormat)); }
        }

        public string Prefix
        {
            get => _prefix;
            set { _prefix = value; OnPropertyChanged(nameof(Prefix)); }
        }

        public string Suffix
        {
            get => _suffix;
            set { _suffix = value; OnPropertyChanged(nameof(Suffix)); }
        }

        public string StartingNo
        {
            get => _startingNo;
            set { _startingNo = value; OnPropertyChanged(nameof(StartingNo)); }
        }

        public string FixLength
        {
            get => _fixLength;
            set { _fixLength = value; OnPropertyChanged(nameof(FixLength)); }
        }

        public string Length
        {
            get => _length;
            set { _length = value; OnPropertyChanged(nameof(Length)); }
        }

        public string PadChar
        {
            get => _padChar;
            set { _padChar = value; OnPropertyChanged(nameof(PadChar)); }
        }

        public string Renum
        {
            get => _renum;
            set { _renum = value; OnPropertyChanged(nameof(Renum)); }
        }

        /// <summary>
        /// These flags are set once by updateItemState after the row is built. As auto-properties
        /// they raise no notification, so later changes are not pushed to bindings.
        /// </summary>
        public bool IsNumTypeManual { get; set; }
        public bool IsNumTypeAuto { get; set; }
        public bool IsNumTypeNotReq { get; set; }
        /// <summary>
        /// Defaults to true, but the loader always overwrites it from the numbering service.
        /// </summary>
        public bool CanBeModified { get; set; } = true;
        public string CantModifyMessage { get; set; } = "";

        /// <summary>
        /// Keeps the numeric voucher type, while VchType holds the short name; save converts the
        /// short name back through ShortName2VchType rather than reading this value.
        /// </summary>
        public int VchTypeCode { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// A tree node with change notification for Name, IsExpanded, IsSelected and Children. Key,
    /// Tag, Code and VchType are public fields, not properties, so WPF data binding cannot target
    /// them.
    /// </summary>
    public class VoucherTypeNodeViewModel : INotifyPropertyChanged
    {
        private string _name;
        private bool _isExpanded;
        private bool _isSelected;

        public string Key;
        public string Tag;
        public int Code;
        public int VchType;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged(nameof(Name)); }
        }

        private ObservableCollection<VoucherTypeNodeViewModel> _children;

        public event EventHandler OnExpanded;
        /// <summary>
        /// Setting the same value again does nothing. OnExpanded fires only on a change to true, so
        /// it fires again each time the node is collapsed and then expanded.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));

                if (_isExpanded)
                {
                    OnExpanded?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected == value) return;
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// The constructor gives every node an empty list, so Children is non-null unless a caller
        /// later assigns null; assigning a new list notifies bindings.
        /// </summary>
        public ObservableCollection<VoucherTypeNodeViewModel> Children
        {
            get { return _children; }
            set { _children = value; OnPropertyChanged(nameof(Children)); }
        }

        public VoucherTypeNodeViewModel()
        {
            Children = new ObservableCollection<VoucherTypeNodeViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
