/*
 * Drives the change or creation of a financial year from a WPF screen, using a COM object that
 * does the actual work. The constructor reads the current year, works out the next year, checks
 * whether that year already exists, and sets which options are visible or enabled for the current
 * user. The checkbox and dropdown properties copy the user's choices into private `m_` fields, and
 * `executeSave` passes those fields to the COM object. Events raised by the COM object during the
 * call update the progress and five step indicators. After a successful run the company settings,
 * caches and user context are reloaded for the new year. The COM object and its event sink are
 * released after each run and recreated on the next one.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Domain.Users.Core;
using Domain.Users.Policies;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;

namespace Presentation.ViewModels
{
    public class ChangeFYViewModel : System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo, IDisposable
    {
        #region COM & Data Fields
        /// <summary>
        /// Late-bound COM object created by `createCOMObject`. It is null before creation, after a
        /// creation failure and after `releaseCOMObject`, which is why `executeSave` checks for
        /// null and recreates it before each run.
        /// </summary>
        private dynamic m_ChangeFY;
        /// <summary>
        /// Event sink that routes the COM object's events to the `onCOM_*` handlers. It stays null
        /// when the object exposes no discoverable events, and in that case the run proceeds
        /// without live progress updates.
        /// </summary>
        private ComEventSink m_EventSink;
        /// <summary>
        /// Target year: the year of the current financial year plus one, computed once in
        /// `initializeForm` and passed as a short to every year-based call.
        /// </summary>
        private int m_NewYear;
        /// <summary>
        /// Passed to the COM `ChangeFY` call as a short. It holds 0 until `SetCarryBalType` stores
        /// 3.
        /// </summary>
        private int m_CarryBalType;
        private bool m_Working;
        private int m_CurFY;
        /// <summary>
        /// These flags are the values actually sent to the COM object. They are only written by the
        /// matching bound property setters, so a flag can differ from its checkbox when the
        /// checkbox is hidden.
        /// </summary>
        private bool m_CreateNewYearOnly;
        private bool m_CarryAccMastStaticInfo;
        private bool m_CarryItemMastStaticInfo;
        private bool m_CarryVatMasters;
        private bool m_DontCarryAccBal;
        private bool m_DontCarryItemBal;
        /// <summary>
        /// Numeric summary-type codes sent as `AccToBeCarried` and `ItemtoBeCarried`. They start at
        /// 0 to match the default dropdown text and are updated only when
        /// `onAccountDropdownChanged` or `onItemDropdownChanged` is called.
        /// </summary>
        private int m_AccounttobeCarried;
        private int m_ItemtobeCarried;
        /// <summary>
        /// True when the target year already exists. It selects between the switch-year layout and
        /// the create-year layout, affects the super-user restriction, and picks the branch taken
        /// in `executeSave`.
        /// </summary>
        private bool m_FinYrExists;
        private string m_StrError = "";
        /// <summary>
        /// Temp database provider code sent as `TempDB_Provider`. It is 1 by default and becomes 2
        /// only through `ToggleSqlTempDbMode` when the global provider is 2.
        /// </summary>
        private int m_TempDBProvider = 1;

        private readonly CompanyService _companyService = new CompanyService();
        #endregion

        #region Binding Properties
        private bool _isDone;
        private string? _headerText;
        private string? _captionText;

        private bool _createNewYearOnlyVisible;
        private bool _createNewYearOnlyChecked;
        private bool _createNewYearOnlyEnabled = true;

        private bool _carryAccMastStaticInfoVisible;
        private bool _carryAccMastStaticInfoChecked;
        private bool _carryAccMastStaticInfoEnabled = true;

        private bool _carryItemMastStaticInfoVisible;
        private bool _carryItemMastStaticInfoChecked;
        private bool _carryItemMastStaticInfoEnabled = true;

        private bool _carryVatMastersVisible;
        private bool _carryVatMastersChecked;
        private bool _carryVatMastersEnabled = true;

        private bool _skipItemBalChecked;
        private bool _skipItemBalEnabled = true;

        private bool _skipAccBalChecked;
        private bool _skipAccBalEnabled = true;

        private string? _partyMastersToBeCarried;
        private string? _itemMastersToBeCarried;

        private bool _partyDropdownVisible = true;
        private bool _partyDropdownEnabled = true;
        private bool _partyLabelEnabled = true;

        private bool _itemDropdownVisible = true;
        private bool _itemDropdownEnabled = true;
        private bool _itemLabelEnabled = true;

        private string? _superUserWarningText;
        private bool _superUserWarningVisible;

        private string? _progressInfoText;
        private string? _progressMasterNameText;
        private string? _progressSubDetailText;
        private bool _progressSubDetailVisible;
        private int _progressValue;
        private string? _progressText;
        private bool _isProgressIndeterminate;
        private bool _sqlTempDbVisible;

        private bool _isWorking;
        private bool _saveEnabled = true;

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// `CallerMemberName` fills in the calling property's name, so each setter can call this
        /// without arguments. `notifyAllSteps` passes names explicitly because it works on the
        /// arrays directly.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string? name = "") =>
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));

        /// <summary>
        /// Only the success path of `executeSave` sets this to true; `initializeForm` resets it to
        /// false.
        /// </summary>
        public bool IsDone
        {
            get => _isDone;
            private set { _isDone = value; onPropertyChanged(); }
        }

        /// <summary>
        /// Write-only setter. Any value other than 2 stores 3. Passing 2 leaves the field
        /// unchanged, so it keeps 0 unless an earlier call stored 3.
        /// </summary>
        public int SetCarryBalType { set { if (value != 2) m_CarryBalType = 3; } }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string? HeaderText { get => _headerText; set { _headerText = value; onPropertyChanged(); } }
        public string? CaptionText { get => _captionText; set { _captionText = value; onPropertyChanged(); } }

        public bool CreateNewYearOnlyVisible { get => _createNewYearOnlyVisible; set { _createNewYearOnlyVisible = value; onPropertyChanged(); } }
        /// <summary>
        /// The internal flag is true only while the checkbox is both visible and checked, and the
        /// skip-item-balance checkbox is disabled in that state. `SkipItemBalChecked` itself is
        /// left alone, so `m_DontCarryItemBal` keeps whatever it was before.
        /// </summary>
        public bool CreateNewYearOnlyChecked
        {
            get => _createNewYearOnlyChecked;
            set
            {
                _createNewYearOnlyChecked = value;
                m_CreateNewYearOnly = false;
                if (_createNewYearOnlyVisible && value)
                {
                    m_CreateNewYearOnly = true;
                    SkipItemBalEnabled = false;
                }
                else SkipItemBalEnabled = true;
                onPropertyChanged();
            }
        }
        public bool CreateNewYearOnlyEnabled { get => _createNewYearOnlyEnabled; set { _createNewYearOnlyEnabled = value; onPropertyChanged(); } }

        public bool CarryAccMastStaticInfoVisible { get => _carryAccMastStaticInfoVisible; set { _carryAccMastStaticInfoVisible = value; onPropertyChanged(); } }
        /// <summary>
        /// The internal flag depends on `CarryAccMastStaticInfoVisible` at the moment of setting.
        /// Visibility must therefore be set before this value; a later visibility change does not
        /// recompute `m_CarryAccMastStaticInfo`. The same rule applies to the item-master checkbox
        /// below.
        /// </summary>
        public bool CarryAccMastStaticInfoChecked
        {
            get => _carryAccMastStaticInfoChecked;
            set
            {
                _carryAccMastStaticInfoChecked = value;
                m_CarryAccMastStaticInfo = false;
                if (_carryAccMastStaticInfoVisible && value) m_CarryAccMastStaticInfo = true;
                onPropertyChanged();
            }
        }
        public bool CarryAccMastStaticInfoEnabled { get => _carryAccMastStaticInfoEnabled; set { _carryAccMastStaticInfoEnabled = value; onPropertyChanged(); } }

        public bool CarryItemMastStaticInfoVisible { get => _carryItemMastStaticInfoVisible; set { _carryItemMastStaticInfoVisible = value; onPropertyChanged(); } }
        public bool CarryItemMastStaticInfoChecked
        {
            get => _carryItemMastStaticInfoChecked;
            set
            {
                _carryItemMastStaticInfoChecked = value;
                m_CarryItemMastStaticInfo = false;
                if (_carryItemMastStaticInfoVisible && value) m_CarryItemMastStaticInfo = true;
                onPropertyChanged();
            }
        }
        public bool CarryItemMastStaticInfoEnabled { get => _carryItemMastStaticInfoEnabled; set { _carryItemMastStaticInfoEnabled = value; onPropertyChanged(); } }

        public bool CarryVatMastersVisible { get => _carryVatMastersVisible; set { _carryVatMastersVisible = value; onPropertyChanged(); } }
        /// <summary>
        /// Unlike the static-info checkboxes, this copies the checked value straight into
        /// `m_CarryVatMasters`, even when the checkbox is hidden.
        /// </summary>
        public bool CarryVatMastersChecked { get => _carryVatMastersChecked; set { _carryVatMastersChecked = value; m_CarryVatMasters = value; onPropertyChanged(); } }
        public bool CarryVatMastersEnabled { get => _carryVatMastersEnabled; set { _carryVatMastersEnabled = value; onPropertyChanged(); } }

        /// <summary>
        /// `m_DontCarryItemBal` ends up equal to `value`; it is reset to false first and then set
        /// to true only for a checked box.
        /// </summary>
        public bool SkipItemBalChecked
        {
            get => _skipItemBalChecked;
            set
            {
                _skipItemBalChecked = value;
                m_DontCarryItemBal = false;
                if (value) m_DontCarryItemBal = true;
                onPropertyChanged();
            }
        }
        public bool SkipItemBalEnabled { get => _skipItemBalEnabled; set { _skipItemBalEnabled = value; onPropertyChanged(); } }

        /// <summary>
        /// Mirrors the checked value into `m_DontCarryAccBal`, which is sent as `DontCarryAccBals`.
        /// No visibility or enabled state affects it.
        /// </summary>
        public bool SkipAccBalChecked { get => _skipAccBalChecked; set { _skipAccBalChecked = value; m_DontCarryAccBal = value; onPropertyChanged(); } }
        public bool SkipAccBalEnabled { get => _skipAccBalEnabled; set { _skipAccBalEnabled = value; onPropertyChanged(); } }

        public string? PartyMastersToBeCarried { get => _partyMastersToBeCarried; set { _partyMastersToBeCarried = value; onPropertyChanged(); } }
        public ObservableCollection<string> PartyMasterOptions { get; set; }
        public bool PartyDropdownVisible { get => _partyDropdownVisible; set { _partyDropdownVisible = value; onPropertyChanged(); } }
        public bool PartyDropdownEnabled { get => _partyDropdownEnabled; set { _partyDropdownEnabled = value; onPropertyChanged(); } }
        public bool PartyLabelEnabled { get => _partyLabelEnabled; set { _partyLabelEnabled = value; onPropertyChanged(); } }

        public string? ItemMastersToBeCarried { get => _itemMastersToBeCarried; set { _itemMastersToBeCarried = value; onPropertyChanged(); } }
        public ObservableCollection<string> ItemMasterOptions { get; set; }
        public bool ItemDropdownVisible { get => _itemDropdownVisible; set { _itemDropdownVisible = value; onPropertyChanged(); } }
        public bool ItemDropdownEnabled { get => _itemDropdownEnabled; set { _itemDropdownEnabled = value; onPropertyChanged(); } }
        public bool ItemLabelEnabled { get => _itemLabelEnabled; set { _itemLabelEnabled = value; onPropertyChanged(); } }

        public string? SuperUserWarningText { get => _superUserWarningText; set { _superUserWarningText = value; onPropertyChanged(); } }
        public bool SuperUserWarningVisible { get => _superUserWarningVisible; set { _superUserWarningVisible = value; onPropertyChanged(); } }

        public string? ProgressInfoText { get => _progressInfoText; set { _progressInfoText = value; onPropertyChanged(); } }
        public string? ProgressMasterNameText { get => _progressMasterNameText; set { _progressMasterNameText = value; onPropertyChanged(); } }
        public string? ProgressSubDetailText { get => _progressSubDetailText; set { _progressSubDetailText = value; onPropertyChanged(); } }
        public bool ProgressSubDetailVisible { get => _progressSubDetailVisible; set { _progressSubDetailVisible = value; onPropertyChanged(); } }
        public int ProgressValue { get => _progressValue; set { _progressValue = value; onPropertyChanged(); } }
        public string? ProgressText { get => _progressText; set { _progressText = value; onPropertyChanged(); } }
        public bool IsProgressIndeterminate { get => _isProgressIndeterminate; set { _isProgressIndeterminate = value; onPropertyChanged(); } }
        public bool SqlTempDbVisible { get => _sqlTempDbVisible; set { _sqlTempDbVisible = value; onPropertyChanged(); } }

        public bool IsWorking { get => _isWorking; set { _isWorking = value; onPropertyChanged(); } }
        public bool SaveEnabled { get => _saveEnabled; set { _saveEnabled = value; onPropertyChanged(); } }

        /// <summary>
        /// Static brushes shared by every instance, one each for pending, in-progress and completed
        /// steps.
        /// </summary>
        private static readonly Brush PendingBrush = new SolidColorBrush(Color.FromRgb(156, 163, 175));
        private static readonly Brush InProgressBrush = new SolidColorBrush(Color.FromRgb(245, 158, 11));
        private static readonly Brush DoneBrush = new SolidColorBrush(Color.FromRgb(34, 139, 34));

        /// <summary>
        /// Parallel arrays of five entries, one per process step, indexed 0 to 4. Methods below
        /// change them in place, so they must raise change notifications by name themselves.
        /// </summary>
        private string[] _stepIcons = { "", "", "", "", "" };
        private string[] _stepStatusTexts = { "", "", "", "", "" };
        private Brush[] _stepColors = { PendingBrush, PendingBrush, PendingBrush, PendingBrush, PendingBrush };

        /// <summary>
        /// The bound properties expose the arrays by fixed index. Their names must stay
        /// `StepIconN`, `StepColorN` and `StepStatusTextN`, because `notifyAllSteps` builds these
        /// names as strings.
        /// </summary>
        public string StepIcon0 { get => _stepIcons[0]; set { _stepIcons[0] = value; onPropertyChanged(); } }
        public Brush StepColor0 { get => _stepColors[0]; set { _stepColors[0] = value; onPropertyChanged(); } }
        public string StepStatusText0 { get => _stepStatusTexts[0]; set { _stepStatusTexts[0] = value; onPropertyChanged(); } }

        public string StepIcon1 { get => _stepIcons[1]; set { _stepIcons[1] = value; onPropertyChanged(); } }
        public Brush StepColor1 { get => _stepColors[1]; set { _stepColors[1] = value; onPropertyChanged(); } }
        public string StepStatusText1 { get => _stepStatusTexts[1]; set { _stepStatusTexts[1] = value; onPropertyChanged(); } }

        public string StepIcon2 { get => _stepIcons[2]; set { _stepIcons[2] = value; onPropertyChanged(); } }
        public Brush StepColor2 { get => _stepColors[2]; set { _stepColors[2] = value; onPropertyChanged(); } }
        public string StepStatusText2 { get => _stepStatusTexts[2]; set { _stepStatusTexts[2] = value; onPropertyChanged(); } }

        public string StepIcon3 { get => _stepIcons[3]; set { _stepIcons[3] = value; onPropertyChanged(); } }
        public Brush StepColor3 { get => _stepColors[3]; set { _stepColors[3] = value; onPropertyChanged(); } }
        public string StepStatusText3 { get => _stepStatusTexts[3]; set { _stepStatusTexts[3] = value; onPropertyChanged(); } }

        public string StepIcon4 { get => _stepIcons[4]; set { _stepIcons[4] = value; onPropertyChanged(); } }
        public Brush StepColor4 { get => _stepColors[4]; set { _stepColors[4] = value; onPropertyChanged(); } }
        public string StepStatusText4 { get => _stepStatusTexts[4]; set { _stepStatusTexts[4] = value; onPropertyChanged(); } }

        /// <summary>
        /// Blanks all five step labels back to empty text with the pending colour and refreshes the
        /// bindings.
        /// </summary>
        private void disableStepLabels()
        {
            for (int i = 0; i < 5; i++)
            {
                _stepIcons[i] = "";
                _stepStatusTexts[i] = "";
                _stepColors[i] = PendingBrush;
            }
            notifyAllSteps();
        }

        /// <summary>
        /// Puts all five steps into the pending state. Both the constructor and `executeSave` call
        /// it, so a new run starts with every step shown as pending.
        /// </summary>
        private void enableStepLabels()
        {
            for (int i = 0; i < 5; i++)
            {
                _stepIcons[i] = "❚❚";
                _stepStatusTexts[i] = "Pending";
                _stepColors[i] = PendingBrush;
            }
            notifyAllSteps();
        }

        /// <summary>
        /// Marks `stepNo` as in progress and the step before it as completed. For example, stepNo 2
        /// makes step 2 in progress and step 1 completed, and leaves step 0 as it was. A value of 5
        /// or more changes nothing, which is why the last step needs `UpdateLastStepDone`.
        /// </summary>
        public void UpdateStepProgress(int stepNo)
        {
            if (stepNo < 5)
            {
                _stepIcons[stepNo] = "◎";
                _stepStatusTexts[stepNo] = "In Progress";
                _stepColors[stepNo] = InProgressBrush;
            }

            if (stepNo > 0 && stepNo < 5)
            {
                _stepIcons[stepNo - 1] = "✓";
                _stepStatusTexts[stepNo - 1] = "Completed";
                _stepColors[stepNo - 1] = DoneBrush;
            }
            notifyAllSteps();
        }

        /// <summary>
        /// Completes step 4. `UpdateStepProgress` can only complete a step by starting the next
        /// one, so it never reaches the last step.
        /// </summary>
        public void UpdateLastStepDone()
        {
            _stepIcons[4] = "✓";
            _stepStatusTexts[4] = "Completed";
            _stepColors[4] = DoneBrush;
            notifyAllSteps();
        }

        /// <summary>
        /// Raises 15 change notifications, three per step, so the view rereads every array slot
        /// after a direct array change.
        /// </summary>
        private void notifyAllSteps()
        {
            for (int i = 0; i < 5; i++)
            {
                onPropertyChanged("StepIcon" + i);
                onPropertyChanged("StepColor" + i);
                onPropertyChanged("StepStatusText" + i);
            }
        }

        #endregion

        #region Commands
        public ICommand SaveCommand { get; set; }
        public ICommand QuitCommand { get; set; }

        private bool _quitEnabled = true;
        public bool QuitEnabled { get => _quitEnabled; set { _quitEnabled = value; onPropertyChanged(); } }
        #endregion

        #region Events
        public event Action? RequestClose;
        #endregion

        #region Constructor
        /// <summary>
        /// `initializeForm` must run last: it sets `TopMenu[0]` and the dropdown selections, which
        /// need the collections built by the earlier calls.
        /// </summary>
        public ChangeFYViewModel()
        {
            initializeTopMenu();
            initializeCommands();
            initializeDropdownOptions();
            initializeForm();
        }
        #endregion

        #region Initialization
        private void initializeTopMenu()
        {
            // A single-entry collection. `initializeForm` later overwrites `TopMenu[0].TitleText`
            // with the switch or create title, so the entry must exist before that runs.
            TopMenu =
                new ObservableCollection<TopBarMenuMasterViewModel>
                {
                    new TopBarMenuMasterViewModel
                    {
                        TitleText = "Change Financial Year",
                        UsedForListing = false,

                        StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                        BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                        SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),

                        BackCommand = new RelayCommand(executeBack)
                    }
                };
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(executeSave, canExecuteSave);
            // Quitting is ignored while a run is in progress. Otherwise it raises `RequestClose`,
            // and does nothing if no one has subscribed.
            QuitCommand = new RelayCommand(() => { if (!IsWorking) RequestClose?.Invoke(); });
        }

        private void initializeDropdownOptions()
        {
            // Both lists hold the summary-type texts for codes 0, 3 and 2 in that order. A
            // selected text is mapped back to its code by `GetSummaryTypeStr2Num`, so the texts
            // must round-trip through the two helper functions.
            PartyMasterOptions = new ObservableCollection<string>
            {
                CommonFnc.GetSummaryTypeNum2Str(0),
                CommonFnc.GetSummaryTypeNum2Str(3),
                CommonFnc.GetSummaryTypeNum2Str(2)
            };

            ItemMasterOptions = new ObservableCollection<string>
            {
                CommonFnc.GetSummaryTypeNum2Str(0),
                CommonFnc.GetSummaryTypeNum2Str(3),
                CommonFnc.GetSummaryTypeNum2Str(2)
            };
        }

        /// <summary>
        /// Creates the COM object early so that a creation failure is reported as soon as the form
        /// opens. `executeSave` recreates it later if it is null.
        /// </summary>
        private void initializeForm()
        {
            createCOMObject();

            int nDay = 0, nMonth = 0;
            double val = Controller.Constants.CompSettings.CurFY.ToOADate();
            int dateType = Controller.Constants.CompSettings.DateType;
            // `GetDayMonthYear` fills day, month and year by reference from the OLE Automation
            // date of the current FY. The year is then raised by one, so a current year N gives a
            // target of N+1.
            CommonFnc.GetDayMonthYear(ref nDay, ref nMonth, ref m_NewYear, val, dateType);
            m_NewYear++;

            IsDone = false;

            HeaderText = "Change Financial Year";
            TopMenu[0].TitleText = "Change Financial Year";
            ProgressMasterNameText = "";
            ProgressSubDetailText = "";
            ProgressSubDetailVisible = false;
            SqlTempDbVisible = false;
            m_TempDBProvider = 1;

            DateTime starDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            // Uses the target year together with the current FY's month to get the start of the
            // new financial year. That start date is only used for the caption text.
            BusyObj.cl.GetStartDateEndDateFromYearMonth((short)m_NewYear, (short)nMonth, ref starDate, ref endDate, (short)dateType);
            var curFYStr = (string)BusyObj.cl.FormatDate(CompSettings.CurFY, true);
            var newYearStartStr = (string)BusyObj.cl.FormatDate(BusyObj.cl.Convert2Date((short)starDate.Day, (short)starDate.Month, (short)starDate.Year, (short)1), true);
            CaptionText = "Switching F.Y. from " + curFYStr + " to " + newYearStartStr;

            m_AccounttobeCarried = 0;
            m_ItemtobeCarried = 0;

            // Two layouts. If the year exists, the form switches years and offers to carry static
            // master information. Otherwise it creates a new year: it offers create-only instead
            // and changes the titles and caption.
            m_FinYrExists = (bool)BusyObj.os.FinYrExist((short)m_NewYear);
            if (m_FinYrExists)
            {
                CreateNewYearOnlyVisible = false;
                CarryAccMastStaticInfoVisible = true;
                CarryItemMastStaticInfoVisible = true;
            }
            else
            {
                CreateNewYearOnlyVisible = true;
                CarryAccMastStaticInfoVisible = false;
                CarryItemMastStaticInfoVisible = false;
                HeaderText = "Create New Year";
                TopMenu[0].TitleText = "Create New Year";
                CaptionText = "Creating F.Y. from " + newYearStartStr;
            }

            PartyMastersToBeCarried = CommonFnc.GetSummaryTypeNum2Str(0);
            ItemMastersToBeCarried = CommonFnc.GetSummaryTypeNum2Str(0);

            // The VAT-master option is shown only when both company settings are true.
            if (!CompSettings.ApplicableGSTIndia || !CompSettings.ApplicableMixedModeForIndia)
            {
                CarryVatMastersVisible = false;
            }
            else
            {
                CarryVatMastersVisible = true;
            }

            // `isSuperUser()` and `isNoUserExists()` each return something that is then invoked,
            // hence the double call. Options are locked only for an existing year when users exist
            // and the current one is not a super user; `resetProgressOnError` repeats this same
            // test.
            if (!UserPolicy.isSuperUser()() && !UserPolicy.isNoUserExists()() && m_FinYrExists)
            {
                CarryAccMastStaticInfoEnabled = false;
                CarryItemMastStaticInfoEnabled = false;
                SkipItemBalEnabled = false;
                PartyDropdownVisible = false;
                PartyLabelEnabled = false;
                ItemLabelEnabled = false;
                ItemDropdownVisible = false;
                SuperUserWarningText = "* Above options can only be changed by Super User";
                SuperUserWarningVisible = true;
            }
            else
            {
                SuperUserWarningVisible = false;
            }

            IsWorking = false;
            SaveEnabled = true;
            IsProgressIndeterminate = false;
            ProgressValue = 0;
            ProgressText = "";
            // Sets the progress area to its idle state and shows all five steps as pending before
            // any run.
            enableStepLabels();
        }
        #endregion

        #region Public Methods
        public void onAccountDropdownChanged()
        {
            // Converts the selected party dropdown text back to its numeric summary-type code.
            // Until this is called, `m_AccounttobeCarried` stays at 0 whatever the dropdown shows.
            m_AccounttobeCarried = CommonFnc.GetSummaryTypeStr2Num(PartyMastersToBeCarried);
        }

        public void onItemDropdownChanged()
        {
            m_ItemtobeCarried = CommonFnc.GetSummaryTypeStr2Num(ItemMastersToBeCarried);
        }

        /// <summary>
        /// The toggle only applies when the global provider is 2, where it flips between 1 and 2
        /// and shows or hides the temp database indicator. With any other provider it forces 1 and
        /// hides the indicator.
        /// </summary>
        public void ToggleSqlTempDbMode()
        {
            if (Controller.Constants.GlobalVars.provider == 2)
            {
                if (m_TempDBProvider == 1)
                {
                    m_TempDBProvider = 2;
                    SqlTempDbVisible = true;
                }
                else
                {
                    m_TempDBProvider = 1;
                    SqlTempDbVisible = false;
                }
            }
            else
            {
                m_TempDBProvider = 1;
                SqlTempDbVisible = false;
            }
        }
        #endregion

        #region Save Command Handlers
        /// <summary>
        /// Save availability follows `SaveEnabled`, which is cleared during a run and restored by
        /// `resetProgressOnError`.
        /// </summary>
        private bool canExecuteSave(object parameter) => SaveEnabled;

        /// <summary>
        /// Runs the whole change synchronously on the calling thread. It checks the OCR scan state,
        /// asks for confirmation, locks the form, makes the COM call or switches directly, then on
        /// success reloads the application state for the new year. The `finally` block releases the
        /// COM object every time, so each save uses a fresh object.
        /// </summary>
        private void executeSave(object parameter)
        {
            bool bBalanceUpdtSuccess = false;

            // Quits silently while a batch scan is running, and also when the user declines to
            // leave an active scan.
            if (Presentation.Services.OcrBatchScanService.scanInProgress())
                return;

            if (!Presentation.Services.OcrBatchScanService.confirmLeaveWithScan())
                return;

            // The static-info warning is shown only when at least one of the two effective flags
            // is true. When both are true, the item text is appended after a blank line. A "No"
            // answer returns before any state has changed.
            if (m_CarryItemMastStaticInfo || m_CarryAccMastStaticInfo)
            {
                string strMsg = "";

                if (m_CarryAccMastStaticInfo)
                {
                    strMsg = "For 'Account Master', following static information will also be updated to next FY :- \r\n " +
                    "Address Info, Optional Fields, Credit Days For Sale/Purchase, Interest Rate, HSN Code,Tax Category,State.";
                }

                if (m_CarryItemMastStaticInfo)
                {
                    if (m_CarryAccMastStaticInfo)
                    {
                        strMsg += "\r\n\r\n";
                    }
                    strMsg += "For 'Item Master', following static information will also be updated to next FY :- \r\n " +
                    "Price, Item Description, HSN Code,Tax Category.";
                }

                strMsg += "\r\n\r\nDo you wish to continue?";
                if (!PopupService.Instance.AskYesNo(strMsg, "Warning!"))
                    return;
            }

            // From here on every exit must pass through the `finally` block below, which restores
            // the cursor, the busy overlay and `BulkProcessStarted`. Errors from stopping the OCR
            // service are ignored so that they cannot block the run.
            Mouse.OverrideCursor = Cursors.Wait;
            m_Working = true;

            IsWorking = true;
            MainWindowViewModel.Instance.BulkProcessStarted = true;
            try { Presentation.Services.OcrBatchScanService.Stop(); } catch { }

            PopupService.Instance.ShowBusyOverlay("Change Financial Year process is running. Please wait...", "");

            // Locks every input for the duration of the run. On failure, `resetProgressOnError`
            // unlocks them again while respecting the super-user restriction.
            SaveEnabled = false;
            QuitEnabled = false;
            CreateNewYearOnlyEnabled = false;
            CarryVatMastersEnabled = false;
            CarryAccMastStaticInfoEnabled = false;
            CarryItemMastStaticInfoEnabled = false;
            SkipItemBalEnabled = false;
            PartyDropdownEnabled = false;
            ItemDropdownEnabled = false;

            enableStepLabels();

            // Flush UI before COM call to ensure overlay renders and event handlers are registered
            ComEventSink.DoEvents();
            System.Threading.Thread.Sleep(50);
            ComEventSink.DoEvents();

            // Send initial progress
            UpdateStepProgress(0);
            IsProgressIndeterminate = false;
            ProgressValue = 5;
            ProgressText = "5%";
            ComEventSink.DoEvents();
            System.Threading.Thread.Sleep(100);
            ComEventSink.DoEvents();

            // Needed because `releaseCOMObject` in the `finally` block leaves the field null after
            // every run. If recreation fails, the field stays null and the first property
            // assignment below goes to the general `Exception` handler.
            if (m_ChangeFY == null)
            {
                createCOMObject();
            }

            try
            {
                // For an existing year, it first asks whether balance updating is frozen in that
                // year. A failure of that query is treated as not frozen, and the exception
                // message is kept in `strMsg`.
                if (m_FinYrExists)
                {
                    string strMsg = "";
                    bool bDone = false;
                    try
                    {
                        bDone = BusyObj.os.BalancesUpdationFreezedInYear((short)m_NewYear, ref strMsg);
                    }
                    catch (Exception ex)
                    {
                        strMsg = ex.Message;
                        bDone = false;
                    }

                    // Frozen balances: the user is told that balances cannot be carried, and the
                    // year is switched directly through `dataManager.ChangeFY` without the COM
                    // object. Success here means that reloading the company left no error text.
                    if (bDone)
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Information, "Can't Carry Over Balances !", strMsg);
                        PopupService.Instance.ShowBusyOverlay("Switching financial year...", "");
                        BusyObj.dataManager.ChangeFY((short)m_NewYear);
                        m_StrError = "";
                        BusyObj.comp.Load(ref m_StrError);
                        bBalanceUpdtSuccess = string.IsNullOrEmpty(m_StrError);
                    }
                    else
                    {
                        // Not frozen: unlike the new-year branch, this one also sends the current
                        // FY year, taken from the same date split used in `initializeForm`. The
                        // COM call returns success and fills `m_StrError` by reference.
                        int nDay = 0, nMonth = 0;
                        double dblVal = Controller.Constants.CompSettings.CurFY.ToOADate();
                        CommonFnc.GetDayMonthYear(ref nDay, ref nMonth, ref m_CurFY, dblVal, Controller.Constants.CompSettings.DateType);
                        m_ChangeFY.CurFY = m_CurFY;
                        m_ChangeFY.DontCarryAccBals = m_DontCarryAccBal;
                        m_ChangeFY.DontCarryItemBals = m_DontCarryItemBal;
                        m_ChangeFY.AccToBeCarried = m_AccounttobeCarried;
                        m_ChangeFY.ItemtoBeCarried = m_ItemtobeCarried;
                        m_ChangeFY.TempDB_Provider = m_TempDBProvider;
                        m_StrError = "";
                        bBalanceUpdtSuccess = m_ChangeFY.ChangeFY((short)m_NewYear, ref m_StrError, (short)m_CarryBalType, m_CreateNewYearOnly, m_CarryAccMastStaticInfo, m_CarryItemMastStaticInfo, m_CarryVatMasters);
                    }
                }
                else
                {
                    // New year: it sends the same settings as the branch above except `CurFY`,
                    // then creates the year through the same COM method.
                    m_ChangeFY.DontCarryAccBals = m_DontCarryAccBal;
                    m_ChangeFY.DontCarryItemBals = m_DontCarryItemBal;
                    m_ChangeFY.AccToBeCarried = m_AccounttobeCarried;
                    m_ChangeFY.ItemtoBeCarried = m_ItemtobeCarried;
                    m_ChangeFY.TempDB_Provider = m_TempDBProvider;
                    m_StrError = "";
                    bBalanceUpdtSuccess = m_ChangeFY.ChangeFY((short)m_NewYear, ref m_StrError, (short)m_CarryBalType, m_CreateNewYearOnly, m_CarryAccMastStaticInfo, m_CarryItemMastStaticInfo, m_CarryVatMasters);
                }

                m_Working = false;
                IsProgressIndeterminate = false;

                // The five-step loop plays the step animation after the COM call has already
                // returned. Each step waits 300 ms, so it adds about 1.5 s.
                if (bBalanceUpdtSuccess)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        UpdateStepProgress(i);
                        // The bar advances in steps of 16: i from 0 to 4 gives 16, 32, 48, 64 and
                        // 80%. It then jumps to 85, 92, 96 and 100% as each later task finishes.
                        int progressValue = (i + 1) * 16;
                        ProgressValue = progressValue;
                        ProgressText = progressValue + "%";
                        ComEventSink.DoEvents();
                        System.Threading.Thread.Sleep(300);
                    }
                    UpdateLastStepDone();
                    ComEventSink.DoEvents();

                    ProgressValue = 85;
                    ProgressText = "85%";
                    ComEventSink.DoEvents();

                    // A migration failure is reported inside the called method but does not stop
                    // the remaining reload steps.
                    runPostChangeFYMigration();

                    ProgressValue = 92;
                    ProgressText = "92%";
                    ComEventSink.DoEvents();

                    // A failure to write the admin task log is ignored, so it cannot undo a
                    // completed change.
                    try
                    {
                        BusyObj.os.SaveAdminTaskUserLog("M02-06", " To - " + m_NewYear, "");
                    }
                    catch (Exception) { }

                    ProgressValue = 96;
                    ProgressText = "96%";
                    ComEventSink.DoEvents();

                    // Order matters here: the registry entry and the database context are switched
                    // to the new year before the company config and settings are reloaded from it.
                    // `GlobalVars.curFy` is updated afterwards.
                    CommonFunctions.SetCurYearToReg(Controller.Constants.GlobalVars.compName, m_NewYear);
                    _companyService.refreshDbContextForFY(m_NewYear);
                    _companyService.loadCompanyConfig(false);
                    _companyService.loadCompSettings(false);
                    GlobalVars.curFy = m_NewYear;

                    // Reloads the user's context for the new year only when a session already
                    // exists.
                    if (UserSession.isInitialized)
                    {
                        UserSession.clear();
                        new Controller.Authorization.AuthServices.LoginService().loadUserContext(GlobalVars.currUser, true);
                    }

                    // Clears the cached company data and held vouchers so that nothing from the
                    // old year is reused. The hold-voucher service is optional, and the
                    // main-window refresh is skipped when there is no main window or view model of
                    // that type.
                    ServiceRegistry.Resolve<ICompanyRepository>().clearAllCache();
                    ServiceRegistry.Resolve<IHoldVoucherService>()?.ClearAll();
                    ((Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel)?.RefreshAfterUserSwitch();

                    ProgressValue = 100;
                    ProgressText = "100%";
                    ComEventSink.DoEvents();

                    IsWorking = false;
                    IsDone = true;
                    PopupService.Instance.ShowSuccess("Change FY Successful !", "Financial year changed successfully.");
                }
                else
                {
                    // Failure reported by the COM call or by the company reload. The text returned
                    // in `m_StrError` appears inside the message, and the form is unlocked for a
                    // retry.
                    IsWorking = false;
                    string errorDetail = "Could not change financial year ( " + m_StrError + " ).";
                    PopupService.Instance.ShowError("Could Not Change FY !", errorDetail);
                    resetProgressOnError();
                }
            }
            catch (COMException comEx)
            {
                m_Working = false;
                IsWorking = false;
                IsProgressIndeterminate = false;
                string errorDetails = string.Format("COM Error: {0}\nHRESULT: 0x{1:X8}",
                    comEx.Message, comEx.ErrorCode);
                PopupService.Instance.ShowError("COM Error", errorDetails);
                resetProgressOnError();
            }
            catch (Exception ex)
            {
                m_Working = false;
                IsWorking = false;
                IsProgressIndeterminate = false;
                PopupService.Instance.ShowError("Error", "Error changing financial year: " + ex.Message);
                resetProgressOnError();
            }
            finally
            {
                // Runs on every path, including the early frozen-balance switch and any exception.
                // Releasing the object here is what forces the recreation at the null check on the
                // next save.
                releaseCOMObject();
                PopupService.Instance.HideBusyOverlay();
                MainWindowViewModel.Instance.BulkProcessStarted = false;
                Mouse.OverrideCursor = null;
            }
        }

        private void executeBack(object parameter) => closeForm(parameter);

        /// <summary>
        /// Goes back in the hosting navigation service if it can. Otherwise it closes the window
        /// that contains the element. A parameter that is not a `DependencyObject` does nothing.
        /// </summary>
        private void closeForm(object obj)
        {
            if (obj is DependencyObject element)
            {
                var navService = System.Windows.Navigation.NavigationService.GetNavigationService(element);

                if (navService != null && navService.CanGoBack)
                {
                    navService.GoBack();
                    return;
                }

                var window = Window.GetWindow(element);
                window?.Close();
            }
        }
        #endregion

        #region COM Object Management
        private void createCOMObject()
        {
            try
            {
                // Creates the object from a ProgID string and wires its events. Either exception
                // path shows the error and leaves the field null instead of rethrowing, so the
                // constructor does not fail.
                m_ChangeFY = BusyObj.createObject("BM2L.CFinYr");
                attachCOMEvents();
            }
            catch (COMException comEx)
            {
                string errorMessage = string.Format(
                                        "Failed to create CFinYr COM object.\nHRESULT: 0x{0:X8}\n{1}",
                                        comEx.ErrorCode,
                                        comEx.Message);
                PopupService.Instance.ShowError("COM Error", errorMessage);
                m_ChangeFY = null;
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", "Failed to create CFinYr COM object: " + ex.Message);
                m_ChangeFY = null;
            }
        }

        /// <summary>
        /// A custom delegate is needed because the generic `Action` types cannot declare a `ref`
        /// parameter, and the COM event returns the user's answer through `bResult`.
        /// </summary>
        private delegate void AskUserYesNoHandler(string strMsg, string strTitle, ref bool bResult);

        private void attachCOMEvents()
        {
            if (m_ChangeFY == null)
                return;

            try
            {
                // When the sink finds no event interface on the object, it is disposed and
                // dropped. The COM calls still work but raise no progress updates.
                m_EventSink = new ComEventSink(m_ChangeFY);
                if (!m_EventSink.IsDiscovered)
                {
                    m_EventSink.Dispose();
                    m_EventSink = null;
                    return;
                }

                // Each event name must match the COM event, and each delegate signature must match
                // that event's parameters. Any exception while attaching drops the whole sink
                // through the catch block below.
                m_EventSink.Attach("ProcessChanged", new Action<short>(onCOM_ProcessChanged));
                m_EventSink.Attach("AllDone", new Action(onCOM_AllDone));
                m_EventSink.Attach("Starting", new Action<string, bool>(onCOM_Starting));
                m_EventSink.Attach("Processing", new Action<string, double>(onCOM_Processing));
                m_EventSink.Attach("UpdateMasterName", new Action<string>(onCOM_UpdateMasterName));
                m_EventSink.Attach("UpdateMastSubDet", new Action<string>(onCOM_UpdateMastSubDet));
                m_EventSink.Attach("Processed", new Action<string>(onCOM_Processed));
                m_EventSink.Attach("Closing", new Action<string>(onCOM_Closing));
                m_EventSink.Attach("ReadingInformation", new Action<string>(onCOM_ReadingInformation));
                m_EventSink.Attach("ReadingInfoSubDet", new Action<string>(onCOM_ReadingInfoSubDet));
                m_EventSink.Attach("Exception", new Action<string>(onCOM_Exception));
                m_EventSink.Attach("AskUserYesNo", new AskUserYesNoHandler(onCOM_AskUserYesNo));
            }
            catch (Exception)
            {
                // A partly attached sink is disposed so that no handlers stay connected to the
                // object.
                if (m_EventSink != null)
                {
                    m_EventSink.Dispose();
                    m_EventSink = null;
                }
            }
        }

        private void releaseCOMObject()
        {
            if (m_EventSink != null)
            {
                m_EventSink.Dispose();
                m_EventSink = null;
            }

            if (m_ChangeFY != null)
            {
                try
                {
                    // Calls `ReleaseComObject` until the runtime wrapper's reference count reaches
                    // zero, so the object is fully released and not just decremented once.
                    // Exceptions are ignored, and the field is set to null regardless.
                    while (System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ChangeFY) > 0) { }
                }
                catch (Exception) { }
                finally
                {
                    m_ChangeFY = null;
                }
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Called on every failure path. It unlocks the inputs again but repeats the restriction
        /// test from `initializeForm`, so a restricted user does not regain the locked options. The
        /// skip-item-balance checkbox also stays disabled while create-only is in effect.
        /// </summary>
        private void resetProgressOnError()
        {
            ProgressValue = 0;
            ProgressText = "";
            ProgressMasterNameText = "";
            SaveEnabled = true;
            QuitEnabled = true;
            CreateNewYearOnlyEnabled = true;
            CarryVatMastersEnabled = true;
            PartyDropdownEnabled = true;
            ItemDropdownEnabled = true;
            bool bRestricted = !UserPolicy.isSuperUser()() && !UserPolicy.isNoUserExists()() && m_FinYrExists;
            CarryAccMastStaticInfoEnabled = !bRestricted;
            CarryItemMastStaticInfoEnabled = !bRestricted;
            SkipItemBalEnabled = !bRestricted && !m_CreateNewYearOnly;
        }
        #endregion

        #region COM Event Handlers
        /// <summary>
        /// Moves the step indicator to the step number reported by the COM object; the previous
        /// step is shown as completed.
        /// </summary>
        private void onCOM_ProcessChanged(short processNo)
        {
            UpdateStepProgress(processNo);
            ComEventSink.DoEvents();
        }

        private void onCOM_AllDone()
        {
            UpdateLastStepDone();
            ComEventSink.DoEvents();
        }

        /// <summary>
        /// A percentage-based phase resets the bar to 0%. A phase without percentages switches the
        /// bar to indeterminate. Both clear the master and sub-detail texts.
        /// </summary>
        private void onCOM_Starting(string strMsg, bool bStartPercent)
        {
            if (bStartPercent)
            {
                ProgressValue = 0;
                ProgressText = "0%";
            }
            IsProgressIndeterminate = !bStartPercent;
            ProgressMasterNameText = "";
            ProgressSubDetailText = "";
            ComEventSink.DoEvents();
        }

        /// <summary>
        /// The reported percentage is truncated, not rounded, for both the bar and the label. For
        /// example, 47.9 shows as 47%.
        /// </summary>
        private void onCOM_Processing(string strMsg, double dblPercent)
        {
            ProgressValue = (int)dblPercent;
            ProgressText = ((int)dblPercent).ToString() + "%";
            ComEventSink.DoEvents();
        }

        private void onCOM_UpdateMasterName(string strMsg)
        {
            ProgressMasterNameText = strMsg;
            ComEventSink.DoEvents();
        }

        private void onCOM_UpdateMastSubDet(string strMsg)
        {
            // A message of exactly "()" is shown as empty; any other text, including an empty
            // string, is shown as it is.
            if (string.Compare(strMsg, "()", StringComparison.Ordinal) != 0)
            {
                ProgressSubDetailText = strMsg;
            }
            else
            {
                ProgressSubDetailText = "";
            }
            ComEventSink.DoEvents();
        }

        /// <summary>
        /// `Processed` and `Closing` both set the bar to 100% and clear the texts. Only `Closing`
        /// also ends indeterminate mode.
        /// </summary>
        private void onCOM_Processed(string strMsg)
        {
            ProgressValue = 100;
            ProgressText = "100%";
            ProgressMasterNameText = "";
            ProgressSubDetailText = "";
            ComEventSink.DoEvents();
        }

        private void onCOM_Closing(string strMsg)
        {
            ProgressValue = 100;
            ProgressText = "100%";
            IsProgressIndeterminate = false;
            ProgressMasterNameText = "";
            ProgressSubDetailText = "";
            ComEventSink.DoEvents();
        }

        private void onCOM_ReadingInformation(string strMsg)
        {
            ProgressMasterNameText = strMsg;
            ComEventSink.DoEvents();
        }

        private void onCOM_ReadingInfoSubDet(string strMsg)
        {
            if (string.Compare(strMsg, "()", StringComparison.Ordinal) != 0)
            {
                ProgressSubDetailText = strMsg;
            }
            else
            {
                ProgressSubDetailText = "";
            }
            ComEventSink.DoEvents();
        }

        /// <summary>
        /// Only shows the COM object's error message. The run's outcome still comes from the return
        /// value of `ChangeFY`.
        /// </summary>
        private void onCOM_Exception(string strMsg)
        {
            PopupService.Instance.ShowError("Could Not Save !", strMsg);
        }

        /// <summary>
        /// The user's answer is written back through `ref`, which is how the COM object receives
        /// the choice while its call is still running.
        /// </summary>
        private void onCOM_AskUserYesNo(string strMsg, string strTitle, ref bool bResult)
        {
            bResult = PopupService.Instance.AskYesNo(strMsg, strTitle);
        }
        #endregion

        #region IDataErrorInfo
        public string Error => null;

        /// <summary>
        /// Validates only the two dropdown selections: a null, empty or whitespace value returns
        /// the prompt. Every other column is valid, and `Error` always returns null.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                if (columnName == nameof(ItemMastersToBeCarried) && string.IsNullOrWhiteSpace(ItemMastersToBeCarried))
                {
                    return "Please select an option.";
                }
                if (columnName == nameof(PartyMastersToBeCarried) && string.IsNullOrWhiteSpace(PartyMastersToBeCarried))
                {
                    return "Please select an option.";
                }
                return null;
            }
        }
        #endregion

        #region Post-ChangeFY Migration
        private void runPostChangeFYMigration()
        {
            string migrationError;
            // Runs after a successful change with `BusyObj.fy` and the target year. A failure is
            // logged to the console and shown as a warning, and the change itself is kept.
            if (!_companyService.runPostChangeFYMigration(BusyObj.fy, m_NewYear, out migrationError))
            {
                Console.WriteLine("Warning: Post-ChangeFY migration failed: " + migrationError);

                PopupService.Instance.ShowError(
                    "Migration Warning",
                    "FY changed successfully, but data migration encountered an error:\n" + migrationError);
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            releaseCOMObject();
        }
        #endregion
    }
}
