/*
 * Drives a create/modify form for a voucher series or voucher series group. In modify mode it
 * loads the existing name by code, and it saves or deletes through VchSeriesConfigService. The
 * constructor sets SeriesName and _oldSeriesName first, then the title, then the top menu, so
 * InitializeTopMenu can copy the finished title. _oldSeriesName is the name as loaded: save and
 * delete receive it alongside the edited name, and prev/next navigation uses it to find
 * neighbouring records. Results are reported through PopupService, and RequestClose is raised
 * after a successful save or delete, either directly or from the success popup's callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class SeriesMasterViewModel : ViewModelBase, IKeyHandler
    {
        public string SeriesName
        {
            get => _seriesName;
            set => SetProperty(ref _seriesName, value);
        }

        /// <summary>
        /// Holds the text bound to the form; saveSeries rewrites it with collapsed spaces before
        /// saving.
        /// </summary>
        private string _seriesName;

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set
            {
                SetProperty(ref _titleText, value);
                // During construction TopMenu is still null, so this copy is skipped and
                // InitializeTopMenu reads TitleText itself; later changes are pushed into the
                // first menu item so the bar stays in step.
                if (TopMenu != null && TopMenu.Count > 0)
                    TopMenu[0].TitleText = value;
            }
        }

        public ICommand SaveCommand { get; }

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public int VchType { get; set; }
        public int InputMode { get; set; }
        public int SeriesCode { get; set; }
        public int MasterType { get; set; }
        private readonly VchSeriesConfigService _vchSeriesConfigService;
        /// <summary>
        /// The name as loaded or passed in. Editing SeriesName does not change it; only prevRec and
        /// nextRec do. It is handed to save, delete and the neighbour lookup.
        /// </summary>
        private string _oldSeriesName;

        public event EventHandler RequestClose;
        public void OnRequestClose() => RequestClose?.Invoke(this, EventArgs.Empty);

        public SeriesMasterViewModel(int vchType, int inputMode = 1, int seriesCode = 0, string seriesName = "", int masterType = MasterConstants.SERIES_MAST)
        {
            _vchSeriesConfigService = new VchSeriesConfigService();
            VchType = vchType;
            InputMode = inputMode;
            SeriesCode = seriesCode;
            MasterType = masterType;

            // Modify mode (InputMode 2) with a known code reads the stored name; if the lookup
            // returns null, both SeriesName and _oldSeriesName stay null. Any other case,
            // including create mode, takes the name given by the caller.
            if (InputMode == 2 && SeriesCode != 0)
            {
                var series = _vchSeriesConfigService.getVchSeriesByCode(SeriesCode);
                if (series != null)
                {
                    // Group names are used as stored; every other master type passes through
                    // CommonFnc.masterName2Series.
                    SeriesName = MasterType == MasterConstants.VCH_SERIES_GRP_MAST ? series.SeriesName : CommonFnc.masterName2Series(series.SeriesName);
                    _oldSeriesName = SeriesName;
                }
            }
            else
            {
                SeriesName = seriesName;
                _oldSeriesName = seriesName;
            }

            // InputMode 1 gives a Create title; any other value gives Modify.
            if (MasterType == MasterConstants.SERIES_MAST)
                TitleText = InputMode == 1 ? "Create Series" : "Modify Series";
            else if (MasterType == MasterConstants.VCH_SERIES_GRP_MAST)
                TitleText = InputMode == 1 ? "Create Voucher Series Group" : "Modify Voucher Series Group";
            else
                TitleText = InputMode == 1 ? "Create Master" : "Modify Master";

            SaveCommand = new RelayCommand(saveSeries);
            InitializeTopMenu();
        }

        private void saveSeries(object obj)
        {
            try
            {
                // Splits on spaces, drops the empty pieces and rejoins, so leading, trailing and
                // repeated spaces go: "  Main   Series " becomes "Main Series". A null name
                // becomes an empty string, and only space characters are collapsed, so tabs
                // remain.
                SeriesName = string.Join(" ", (SeriesName ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));

                // TmpCode carries the current code, which is 0 in create mode unless the caller
                // passed a code.
                var series = new VchSeriesIDDTO
                {
                    SeriesName = SeriesName,
                    VchType = VchType,
                    Source = 0,
                    TmpCode = SeriesCode
                };

                string errorSource = string.Empty;
                // When the service returns false, errorSource holds the reason, and the failure
                // popup below shows it.
                bool success = _vchSeriesConfigService.saveVchSeries(series, InputMode, _oldSeriesName, MasterType, ref errorSource);
                string objDesc = MasterType == MasterConstants.VCH_SERIES_GRP_MAST ? "Voucher Series Group" : "Series";

                if (success)
                {
                    // In create mode, if MasterFormHelper.NotifyMasterCreated returns true, the
                    // form closes at once with no success popup; otherwise closing waits for the
                    // success popup's callback.
                    if (InputMode == 1 && MasterFormHelper.NotifyMasterCreated(SeriesName))
                    {
                        RequestClose?.Invoke(this, EventArgs.Empty);
                        return;
                    }

                    PopupService.Instance.ShowSuccess("Success", $"{objDesc} Saved Successfully.", () =>
                    {
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    });
                }
                else
                {
                    PopupService.Instance.FieldInvalidMsg($"Could not save {objDesc}: {errorSource}", "Error");
                }
            }
            catch (Exception ex)
            {
                // Any exception from trimming, saving or notifying becomes an error popup, and the
                // form stays open.
                PopupService.Instance.FieldInvalidMsg($"Error: {ex.Message}", "Error");
            }
        }

        private void InitializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute)
                }
            };
        }

        private void backCmdExectute(object obj)
        {
            // Uses the shared NavigationService; when there is no back entry, the button does
            // nothing.
            if (NavigationService.Instance.CanGoBack)
                NavigationService.Instance.GoBack();
        }

        public SeriesMasterViewModel() : this(0, 1, 0, "", 21) { }

        // IKeyHandler Implementation
        public string FormTag => "MASTER";
        public int FormState => 0;
        int IKeyHandler.InputMode => InputMode;

        public bool KeyPressed { get; set; }
        public bool AllowCopyRec => false;
        /// <summary>
        /// Record navigation is offered only in modify mode, matching the guards in prevRec and
        /// nextRec.
        /// </summary>
        public bool AllowPrevRec => InputMode == 2;
        public bool AllowNextRec => InputMode == 2;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => false;

        public void saveRec() => saveSeries(null);

        public void deleteRec()
        {
            // Only an existing record in modify mode can be deleted; otherwise the call returns
            // without showing the prompt.
            if (InputMode != 2 || SeriesCode <= 0) return;
            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Delete Series",
                "Are you sure you want to delete this series?",
                "Yes",
                "No",
                res =>
                {
                    // Only a result of 1 goes on to delete; any other result leaves the record
                    // untouched.
                    if (res == 1)
                    {
                        string errorSource = "";
                        // The service gets the code and the loaded name; on failure errorSource
                        // holds the message for the error popup.
                        if (_vchSeriesConfigService.delete(SeriesCode, InputMode, _oldSeriesName, ref errorSource))
                        {
                            PopupService.Instance.ShowSuccess("Deleted", "Series deleted successfully.", () =>
                            {
                                RequestClose?.Invoke(this, EventArgs.Empty);
                            });
                        }
                        else
                        {
                            PopupService.Instance.ShowError("Delete Failed", errorSource);
                        }
                    }
                });
        }

        public void quitRec() { }
        public void copyRec() { }

        public void prevRec()
        {
            // Finds the neighbour by loaded name and master type, not by code. A result of 0 means
            // there is no earlier record and leaves everything unchanged.
            if (InputMode != 2 || SeriesCode <= 0) return;
            var codex = new MasterService().getPrevMaster(_oldSeriesName, (short)MasterType);
            if (codex != 0)
            {
                // SeriesCode moves even if the fetch below returns null; in that case the name and
                // the anchor keep their old values.
                SeriesCode = (int)codex;
                var dt = _vchSeriesConfigService.getVchSeriesByCode(SeriesCode);
                if (dt != null)
                {
                    // As in the constructor, group names stay raw; series names go through
                    // masterName2Series.
                    SeriesName = MasterType == MasterConstants.VCH_SERIES_GRP_MAST ? dt.SeriesName : CommonFnc.masterName2Series(dt.SeriesName);
                    // The anchor follows the new name, so the next call steps on from this record;
                    // a null name is stored as empty.
                    _oldSeriesName = SeriesName ?? "";
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        public void nextRec()
        {
            if (InputMode != 2 || SeriesCode <= 0) return;
            // Mirrors prevRec in the other direction: 0 means there is no later record; otherwise
            // code, name and anchor move to the record found.
            var codex = new MasterService().getNextMaster(_oldSeriesName, (short)MasterType);
            if (codex != 0)
            {
                SeriesCode = (int)codex;
                var dt = _vchSeriesConfigService.getVchSeriesByCode(SeriesCode);
                if (dt != null)
                {
                    SeriesName = MasterType == MasterConstants.VCH_SERIES_GRP_MAST ? dt.SeriesName : CommonFnc.masterName2Series(dt.SeriesName);
                    _oldSeriesName = SeriesName ?? "";
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more next records.");
            }
        }

        public void printRec() { }
    }
}
