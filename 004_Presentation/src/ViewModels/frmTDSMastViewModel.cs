/*
 * Edits one TDS category master: a name, a section code, a return code, an effective date and a
 * grid of rate rows per payee category. A record is created when _mode is 1 and modified when
 * _mode is 2. In modify mode the constructor fetches the record by name through TDSMastService and
 * passes it to loadFieldsFromDTO. That method fills the fields, pads the grid to ten rows, and
 * records _code, _oldName and the loaded date, which later calls depend on. Changing the date in
 * modify mode goes through onDateChanged, which reloads the rows stored for that date. save checks
 * rights, validates, builds a DTO with populateDTO, checks the rows and then creates or modifies
 * the record. _isShowingMessage keeps popups from stacking, and _suppressValidation quiets the
 * validation that property setters trigger while the code resets values itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows;
using Presentation.Commands;
using Presentation.Models;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Services;
using Controller.DTOs;
using Domain.Users.Policies;
using Controller.Constants;
using Controller.Helpers;


namespace Presentation.ViewModels
{
    /// <summary>
    /// Through IKeyHandler the keyboard record commands reach saveRec, copyRec, prevRec and nextRec
    /// near the end of the class; copy, previous and next are allowed only in modify mode.
    /// </summary>
    public class frmTDSMastViewModel : ViewModelBase, IKeyHandler
    {
        private readonly TDSMastService _tdsService;
        private readonly MasterValidatorService _validator;
        /// <summary>
        /// Fixed to MasterConstants.TDS_MAST in the constructor and passed to the validator, the
        /// service calls and the rights checks.
        /// </summary>
        private readonly short _masterType;
        /// <summary>
        /// 1 means create and 2 means modify; it picks the title, the rights check, the service
        /// call in save, and whether date reloading, deletion and navigation are allowed.
        /// </summary>
        private int _mode;
        /// <summary>
        /// Name of the record as loaded. It is the key for modify, the rights checks and prev/next
        /// lookups, and it is passed to the name validator; in create mode it stays empty unless a
        /// caller passes one.
        /// </summary>
        private string _oldName;
        /// <summary>
        /// Set before a popup is shown and cleared in that popup's onClose, so any further message
        /// raised while one is open is dropped.
        /// </summary>
        private bool _isShowingMessage;
        /// <summary>
        /// While true, validateName and validateDateWEF return true at once. It is set around the
        /// programmatic date revert and after a successful modify.
        /// </summary>
        private bool _suppressValidation;
        /// <summary>
        /// Master code resolved from the name in loadFieldsFromDTO in modify mode; while it is zero
        /// or less, date reloads, deletion and navigation do nothing.
        /// </summary>
        private int _code;
        /// <summary>
        /// Date whose rows are currently shown; onDateChanged compares a newly picked date against
        /// it and reverts to it.
        /// </summary>
        private DateTime? _oldDateWEF;

        /// <summary>
        /// When the SHE cess setting is off, holds the cess values as loaded, by row position; in
        /// modify mode populateDTO saves these instead of the grid values.
        /// </summary>
        private List<TDSCatDetDTO> _prevCessData;

        /// <summary>
        /// The blocked and deactivated flags and notes are copied from the loaded DTO and written
        /// back unchanged by populateDTO; nothing on this form edits them.
        /// </summary>
        private bool _masterBlocked;
        private string _blockedNotes;
        private bool _masterDeactive;

        /// <summary>
        /// Caption from company settings, used as the prefix of every title.
        /// </summary>
        private static string _tdsCap => CompSettings.TDSCaption;
        public DateTime? OldDateWEF => _oldDateWEF;



        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        private string _tdsCategoryName;
        public string TDSCategoryName
        {
            get => _tdsCategoryName;
            // Each change runs validateName with no popups, and its result is ignored here.
            set { if (SetProperty(ref _tdsCategoryName, value)) validateName(); }
        }

        private string _sectionCode;
        public string SectionCode
        {
            get => _sectionCode;
            set => SetProperty(ref _sectionCode, value);
        }

        private long _returnCode;
        public long ReturnCode
        {
            get => _returnCode;
            set => SetProperty(ref _returnCode, value);
        }
        /// <summary>
        /// The return code is shown only when CompSettings.Country is 1 and the current financial
        /// year starts in 2026 or later; the section label is shortened to match.
        /// </summary>
        public bool IsReturnCodeVisible => CompSettings.Country == 1 && CompSettings.CurFY.Year >= 2026;
        public string SectionCodeLabel => IsReturnCodeVisible ? "Section" : "Section Code";

        private DateTime? _dateWEF;
        public DateTime? DateWEF
        {
            get => _dateWEF;
            // Each change runs validateDateWEF with no popups.
            set { if (SetProperty(ref _dateWEF, value)) validateDateWEF(); }
        }

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public ICommand SaveCommand { get; set; }

        // ═══════════════════════════════════════════════════
        //   BLOCKED/DEACTIVATED STATUS LABEL
        // ═══════════════════════════════════════════════════

        private string _blockedStatusText = "";
        public string BlockedStatusText
        {
            get => _blockedStatusText;
            set => SetProperty(ref _blockedStatusText, value);
        }

        private bool _isBlockedStatusVisible;
        public bool IsBlockedStatusVisible
        {
            get => _isBlockedStatusVisible;
            set => SetProperty(ref _isBlockedStatusVisible, value);
        }

        /// <summary>
        /// Picks one of four texts, checking the case where both flags are set first; when neither
        /// flag is set the label is hidden.
        /// </summary>
        private void UpdateBlockedStatusLabel(bool masterBlocked, bool masterDeactive)
        {
            if (masterBlocked && masterDeactive)
            {
                BlockedStatusText = "[This master has been BLOCKED and DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterBlocked)
            {
                BlockedStatusText = "[This master has been BLOCKED.]";
                IsBlockedStatusVisible = true;
            }
            else if (masterDeactive)
            {
                BlockedStatusText = "[This master has been DE-ACTIVATED.]";
                IsBlockedStatusVisible = true;
            }
            else
            {
                BlockedStatusText = "";
                IsBlockedStatusVisible = false;
            }
        }


        public ObservableCollection<TDSRow> TDSRows { get; set; }

        /// <summary>
        /// One grid line. save and populateDTO treat a row as blank when PayeeCategory is blank and
        /// ThresholdLimit is 0, even if its rates are filled.
        /// </summary>
        public class TDSRow : INotifyPropertyChanged
        {
            private string _payeeCategory;
            public string PayeeCategory
            {
                get => _payeeCategory;
                set { _payeeCategory = value; OnPropertyChanged(nameof(PayeeCategory)); }
            }

            private double _thresholdLimit;
            public double ThresholdLimit
            {
                get => _thresholdLimit;
                set { _thresholdLimit = value; OnPropertyChanged(nameof(ThresholdLimit)); }
            }

            private double _tdsWithPan;
            public double TDSWithPan
            {
                get => _tdsWithPan;
                set { _tdsWithPan = value; OnPropertyChanged(nameof(TDSWithPan)); }
            }

            private double _tdsWithoutPan;
            public double TDSWithoutPan
            {
                get => _tdsWithoutPan;
                set { _tdsWithoutPan = value; OnPropertyChanged(nameof(TDSWithoutPan)); }
            }

            private double _surcharge;
            public double Surcharge
            {
                get => _surcharge;
                set { _surcharge = value; OnPropertyChanged(nameof(Surcharge)); }
            }

            private double _eduCess;
            public double EduCess
            {
                get => _eduCess;
                set { _eduCess = value; OnPropertyChanged(nameof(EduCess)); }
            }

            private double _sheCess;
            public double SHECess
            {
                get => _sheCess;
                set { _sheCess = value; OnPropertyChanged(nameof(SHECess)); }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void OnPropertyChanged([CallerMemberName] string name = null) =>
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Used only to map deductee category names to numbers and back.
        /// </summary>
        private readonly TDSService _tdsServiceHelper = new TDSService();

        /// <summary>
        /// Starts in create mode with ten blank rows and the current financial year as the date;
        /// the mode constructor chains here and then overrides these defaults.
        /// </summary>
        public frmTDSMastViewModel()
        {
            _masterType = MasterConstants.TDS_MAST;

            _tdsService = new TDSMastService();
            _validator = new MasterValidatorService();
            _mode = 1;

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = _tdsCap + " Category",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };

            TitleText = "Create " + _tdsCap + " Category Master";

            TDSRows = new ObservableCollection<TDSRow>();
            // The grid always holds at least ten rows; loadFieldsFromDTO, onDateChanged and
            // clearFields pad it back to ten in the same way.
            for (int i = 0; i < 10; i++)
            {
                TDSRows.Add(new TDSRow());
            }

            // TDSCategoryName is still null here, so the validateDateWEF run by this setter
            // returns true without checking the date.
            DateWEF = CompSettings.CurFY;

            SaveCommand = new RelayCommand(save);
        }

        private string _userDetailsText = "";
        public string UserDetailsText
        {
            get => _userDetailsText;
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }

        private bool _isUserDetailsVisible;
        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        private void updateUserDetailsLabel(TDSCatMastDTO dto)
        {
            // The approval caption is built only in modify mode, and the label is hidden whenever
            // the caption is empty.
            string caption = _mode == 2 ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false) : "";
            UserDetailsText = caption;
            IsUserDetailsVisible = !string.IsNullOrEmpty(caption);
        }

        /// <summary>
        /// In modify mode it loads the record named by oldName. If that lookup returns null,
        /// loadFieldsFromDTO only clears the user label, and the fields keep their create defaults.
        /// </summary>
        public frmTDSMastViewModel(int mode, string oldName = "") : this()
        {
            _mode = mode;
            _oldName = oldName;
            TitleText = _mode == 1 ? "Create " + _tdsCap + " Category Master" : "Modify " + _tdsCap + " Category";
            if (TopMenu != null && TopMenu.Count > 0)
            {
                TopMenu[0].TitleText = TitleText;
            }
            if (_mode == 2)
            {
                var dto = _tdsService.getTDSMastByName(_masterType, _oldName);
                loadFieldsFromDTO(dto);
            }
        }

        /// <summary>
        /// Called by the modify constructor, by prevRec and nextRec, and by copyRec on a fresh
        /// create-mode page. In create mode _code and _oldName are left untouched, so a copied
        /// record saves as a new one.
        /// </summary>
        public void loadFieldsFromDTO(TDSCatMastDTO dto)
        {
            updateUserDetailsLabel(dto);
            if (dto == null) return;
            if (_mode == 2)
            {
                // _code and _oldName are set before TDSCategoryName below, so the validateName run
                // by that setter already receives the loaded name as the old name.
                _code = CommonFnc.masterName2Code(dto.TDSCatName, MasterConstants.TDS_MAST);
                _oldName = dto.TDSCatName;
            }
            _masterBlocked = dto.MasterBlocked;
            _blockedNotes = dto.BlockedNotes;
            _masterDeactive = dto.MasterDeactive;
            UpdateBlockedStatusLabel(_masterBlocked, _masterDeactive);

            TDSCategoryName = dto.TDSCatName;
            SectionCode = dto.TDSSecCode;
            ReturnCode = dto.TDSCode;
            // A null or default(DateTime) date is shown as CompSettings.CurFY; populateDTO does
            // the reverse and stores CurFY as the zero date.
            DateWEF = (dto.wefDate.HasValue && dto.wefDate != default(DateTime)) ? dto.wefDate : CompSettings.CurFY;
            // Baseline for onDateChanged, so reselecting the loaded date does not trigger a
            // reload.
            _oldDateWEF = DateWEF;
            // The snapshot is taken in the same order as the rows added below, so populateDTO can
            // match cess values by row position.
            if (!CompSettings.TDSEnableSHECess && dto.TDSCategoryDetails != null)
            {
                _prevCessData = new List<TDSCatDetDTO>();
                foreach (var d in dto.TDSCategoryDetails)
                {
                    _prevCessData.Add(new TDSCatDetDTO { TDSRateofCess = d.TDSRateOfCess, TDSRateofSHECess = d.TDSRateofSHECess });
                }
            }
            // Every stored detail gets a row, so a record with more than ten details shows all of
            // them, and fewer are padded below.
            TDSRows.Clear();
            if (dto.TDSCategoryDetails != null)
            {
                foreach (var d in dto.TDSCategoryDetails)
                {
                    TDSRows.Add(new TDSRow
                    {
                        PayeeCategory = tdsDeducteeCatNo2Name(d.PayeeCatCode),
                        ThresholdLimit = d.ThresholdLimit,
                        TDSWithPan = d.TDSNormalRate,
                        TDSWithoutPan = d.TDSNormalRateWithoutPAN,
                        Surcharge = d.TDSRateOfSurcharge,
                        EduCess = d.TDSRateOfCess,
                        SHECess = d.TDSRateofSHECess
                    });
                }
            }

            for (int i = TDSRows.Count; i < 10; i++)
            {
                TDSRows.Add(new TDSRow());
            }
        }

        /// <summary>
        /// Returns false for a blank name or when the validator rejects it. Popups appear only when
        /// the caller asks: the setter passes no flags, while validateInputs passes both. The
        /// validator's error text is discarded and a fixed message is shown instead.
        /// </summary>
        public bool validateName(bool showBlankMessage = false, bool showExistMessage = false)
        {
            if (_suppressValidation) return true;
            if (string.IsNullOrWhiteSpace(TDSCategoryName))
            {
                if (showBlankMessage && !_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation", "Master name is blank.", onClose: () => { _isShowingMessage = false; });
                }
                return false;
            }

            if (!_validator.validateMasterName(_masterType, TDSCategoryName, _oldName, _mode, 0, out var err, "Name"))
            {
                if (showExistMessage && !_isShowingMessage)
                {
                    _isShowingMessage = true;
                    PopupService.Instance.ShowWarning("Validation", "Master already exists.", onClose: () => { _isShowingMessage = false; });
                }
                return false;
            }

            return true;
        }

        public bool validateDateWEF(bool showMessage = false)
        {
            if (_suppressValidation) return true;
            // Until a name is entered the date is not checked at all.
            if (string.IsNullOrWhiteSpace(TDSCategoryName))
                return true;

            if (DateWEF == null || DateWEF == default(DateTime))
            {
                if (showMessage)
                    showValidationMessage("Date (w.e.f) is required.");
                return false;
            }

            // Beyond being present, the date must fall inside the current financial year as
            // CommonFunctions.ValidDateInCurFY decides; its message is shown as returned.
            if (!CommonFunctions.ValidDateInCurFY(DateWEF.Value, "w.e.f Date", out var errMsg))
            {
                if (showMessage)
                    showValidationMessage(errMsg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Called by the view after a date is picked, with a callback that restores the picker. It
        /// acts only in modify mode, with a known code and a date different from _oldDateWEF. When
        /// rows exist for the new date they replace the grid; when none exist the user either keeps
        /// the new date with the current rows or goes back to the old date.
        /// </summary>
        public void onDateChanged(Action revertDate)
        {
            if (_mode != 2 || _code <= 0) return;
            if (DateWEF == null || DateWEF == _oldDateWEF) return;
            var data = _tdsService.loadDataFromMasterSupport(_code, DateWEF.Value);
            if (data != null && data.Count > 0)
            {
                if (!CompSettings.TDSEnableSHECess)
                {
                    // The cess snapshot now follows the rows loaded for the new date, keeping
                    // populateDTO's position match.
                    _prevCessData = new List<TDSCatDetDTO>(data);
                }
                TDSRows.Clear();
                foreach (var d in data)
                {
                    TDSRows.Add(new TDSRow()
                    {
                        PayeeCategory = tdsDeducteeCatNo2Name(d.PayeeCatCode),
                        ThresholdLimit = d.ThresholdLimit,
                        TDSWithPan = d.TDSNormalRate,
                        TDSWithoutPan = d.TDSNormalRateWithoutPAN,
                        Surcharge = d.TDSRateofSurcharg,
                        EduCess = d.TDSRateofCess,
                        SHECess = d.TDSRateofSHECess
                    });
                }
                for (int i = TDSRows.Count; i < 10; i++)
                {
                    TDSRows.Add(new TDSRow());
                }
                _oldDateWEF = DateWEF;
                // Tells the view to refresh; clearFields raises the same event.
                RequestReset?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // If another popup is open the prompt is skipped, and the grid and _oldDateWEF
                // stay as they were.
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    string dateStr = DateWEF.Value.ToString("dd-MM-yyyy");
                    PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention, "No Details Found !",
                        $"No details found for '{dateStr}'. Want to feed now?", "Yes", "No",
                        (result) =>
                        {
                            _isShowingMessage = false;
                            // Result 1 is the first button, "Yes".
                            if (result != 1)
                            {
                                // Suppression keeps the setter's validateDateWEF quiet while the
                                // old date is put back; revertDate then lets the view reset its
                                // own control.
                                _suppressValidation = true;
                                DateWEF = _oldDateWEF;
                                _suppressValidation = false;
                                revertDate?.Invoke();
                            }
                            else
                            {
                                // Choosing "Yes" keeps the rows already on screen as the starting
                                // data for the new date.
                                _oldDateWEF = DateWEF;
                            }
                        });
                }
            }
        }

        /// <summary>
        /// Checks run in order: name, with blank and duplicate popups, then section code, then
        /// date. The first failure stops the rest, and the return code is not checked.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateName(true, true))
                return false;

            if (string.IsNullOrWhiteSpace(SectionCode))
            {
                showValidationMessage("Section Code is Blank");
                return false;
            }

            if (!validateDateWEF(true))
                return false;

            return true;
        }

        private bool validateAgainstDataSource()
        {
            return true;
        }

        /// <summary>
        /// Every validation popup goes through here, and it is dropped if another popup is open.
        /// </summary>
        private void showValidationMessage(string message)
        {
            if (!_isShowingMessage)
            {
                _isShowingMessage = true;
                PopupService.Instance.ShowWarning("Validation Error", message, onClose: () => { _isShowingMessage = false; });
            }
        }

        /// <summary>
        /// Builds the DTO from the fields and the non-blank rows. A header date equal to CurFY is
        /// stored as the zero date, and any other date is stored as it is. Each detail row carries
        /// the date only when it is later than CurFY, and the zero date otherwise. So a date later
        /// than CurFY appears on both the header and the details, while CurFY itself appears on
        /// neither.
        /// </summary>
        private TDSCatMastDTO populateDTO()
        {
            var zeroDate = ConvertHelper.GetZeroDate();
            var dto = new TDSCatMastDTO
            {
                MasterType = _masterType,
                TDSCatName = TDSCategoryName,
                TDSSecCode = SectionCode,
                TDSCode = ReturnCode,
                wefDate = DateWEF == CompSettings.CurFY ? zeroDate : DateWEF,
                MasterBlocked = _masterBlocked,
                BlockedNotes = _blockedNotes,
                MasterDeactive = _masterDeactive,
                TDSCategoryDetails = new List<TDSCatMastDTO.TDSCategoryDet>()
            };

            // srNo counts only the rows kept, while rowIdx counts every grid row, blanks included,
            // so it stays aligned with _prevCessData. If row 0 is blank and row 1 is filled, row 1
            // gets SrNo 1 and its cess values come from _prevCessData[1].
            int srNo = 1;
            int rowIdx = 0;
            foreach (var row in TDSRows)
            {
                if (string.IsNullOrWhiteSpace(row.PayeeCategory) && row.ThresholdLimit == 0)
                {
                    rowIdx++;
                    continue;
                }

                double eduCess = row.EduCess;
                double sheCess = row.SHECess;
                // The saved cess values replace the grid values only in modify mode with the
                // setting off, and only for positions the snapshot covers; rows past its end keep
                // their grid values.
                if (!CompSettings.TDSEnableSHECess && _mode == 2 && _prevCessData != null && rowIdx < _prevCessData.Count)
                {
                    eduCess = _prevCessData[rowIdx].TDSRateofCess;
                    sheCess = _prevCessData[rowIdx].TDSRateofSHECess;
                }

                dto.TDSCategoryDetails.Add(new TDSCatMastDTO.TDSCategoryDet
                {
                    SrNo = srNo++,
                    PayeeCatCode = tdsDeducteeCatName2No(row.PayeeCategory),
                    ThresholdLimit = row.ThresholdLimit,
                    TDSNormalRate = row.TDSWithPan,
                    TDSNormalRateWithoutPAN = row.TDSWithoutPan,
                    TDSRateOfSurcharge = row.Surcharge,
                    TDSRateOfCess = eduCess,
                    TDSRateofSHECess = sheCess,
                    wefDate = DateWEF > CompSettings.CurFY ? DateWEF : zeroDate
                });
                rowIdx++;
            }

            return dto;
        }

        /// <summary>
        /// Rights are checked first, outside the try. Then come input validation, building the DTO,
        /// at least one detail, valid and unique payee codes, and no blank rows between filled
        /// ones. Only then is the record modified or created. Any exception after the rights check
        /// ends in an error popup.
        /// </summary>
        private void save(object obj)
        {
            if (_mode == 1)
            {
                if (!MasterPolicy.canCreate(_masterType)())
                {
                    PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                    return;
                }
            }
            else if (_mode == 2)
            {
                if (!MasterPolicy.canModify(_masterType)())
                {
                    PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                    return;
                }
                // When this check fails, save returns here without showing a message of its own.
                if (!Services.HoBoMasterRights.canSaveModify(_masterType, _oldName)) return;
            }

            try
            {
                if (!validateInputs())
                    return;

                if (!validateAgainstDataSource())
                    return;

                var dto = populateDTO();

                // All grid rows being blank leads here, because populateDTO skipped every one of
                // them.
                if (dto.TDSCategoryDetails == null || dto.TDSCategoryDetails.Count == 0)
                {
                    showValidationMessage("TDS Details not specified.");
                    return;
                }

                var seenPayeeCat = new HashSet<int>();
                foreach (var det in dto.TDSCategoryDetails)
                {
                    // A payee code below 1 is rejected before the duplicate check.
                    if (det.PayeeCatCode < 1)
                    {
                        showValidationMessage("Invalid Payee Category.");
                        return;
                    }
                    // HashSet.Add returns false on a repeat. The message gives the SrNo of the
                    // second occurrence, which counts only non-blank rows.
                    if (!seenPayeeCat.Add(det.PayeeCatCode))
                    {
                        showValidationMessage($"Duplicate Payee Category at Sr. No. {det.SrNo}");
                        return;
                    }
                }


                // Finds the last filled row and rejects any blank row above it; blank rows after
                // it are allowed. With rows 1 and 3 filled and row 2 blank, the message is "Row
                // No. 2 is blank.", counted in grid rows rather than SrNo.
                int lastNonBlankRow = -1;
                for (int i = TDSRows.Count - 1; i >= 0; i--)
                {
                    var row = TDSRows[i];
                    if (!string.IsNullOrWhiteSpace(row.PayeeCategory) || row.ThresholdLimit != 0)
                    {
                        lastNonBlankRow = i;
                        break;
                    }
                }
                for (int i = 0; i < lastNonBlankRow; i++)
                {
                    var row = TDSRows[i];
                    if (string.IsNullOrWhiteSpace(row.PayeeCategory) && row.ThresholdLimit == 0)
                    {
                        showValidationMessage($"Row No. {i + 1} is blank.");
                        return;
                    }
                }

                string err = "";
                bool success;

                if (_mode != 1)
                {
                    // Modify passes the name as loaded and the shown date, using CurFY when the
                    // date is null.
                    success = _tdsService.modifyTDSMast(_oldName, dto, DateWEF ?? CompSettings.CurFY, ref err);
                }
                else
                {
                    success = _tdsService.saveTDSMast(dto, ref err);
                }

                if (success)
                {
                    if (!_isShowingMessage)
                    {
                        _isShowingMessage = true;
                        if (_mode == 2)
                        {
                            // Suppression stays on while the success popup shows, and the form
                            // navigates back when it closes.
                            _suppressValidation = true;
                            PopupService.Instance.ShowSuccess("Success", "TDS Category modified successfully!", onClose: () => { _isShowingMessage = false; backCmdExecute(obj); });
                        }
                        else
                        {
                            // After a create, if NotifyMasterCreated returns true the form goes
                            // back at once without a popup. Otherwise a success popup shows, and
                            // the fields are cleared for the next entry.
                            _isShowingMessage = false;
                            if (MasterFormHelper.NotifyMasterCreated(TDSCategoryName))
                            {
                                backCmdExecute(obj);
                            }
                            else
                            {
                                _isShowingMessage = true;
                                PopupService.Instance.ShowSuccess("Success", "TDS Category saved successfully!", onClose: () => { _isShowingMessage = false; clearFields(); });
                            }
                        }
                    }
                }
                else
                {
                    if (!_isShowingMessage) { _isShowingMessage = true; PopupService.Instance.ShowError("Error", "Failed to save TDS Category: " + err, onClose: () => { _isShowingMessage = false; }); }
                }
            }
            catch (Exception ex)
            {
                if (!_isShowingMessage) { _isShowingMessage = true; PopupService.Instance.ShowError("Error", "Error saving TDS Category: " + ex.Message, onClose: () => { _isShowingMessage = false; }); }
            }
        }

        public event EventHandler RequestReset;

        /// <summary>
        /// Resets the form for another entry. The name is cleared before DateWEF is set to null, so
        /// that setter's validateDateWEF returns true. Unlike the constructor, the date is left
        /// null rather than set to CurFY.
        /// </summary>
        private void clearFields()
        {
            TDSCategoryName = string.Empty;
            SectionCode = string.Empty;
            ReturnCode = 0;
            DateWEF = null;
            TDSRows.Clear();
            for (int i = 0; i < 10; i++)
            {
                TDSRows.Add(new TDSRow());
            }
            RequestReset?.Invoke(this, EventArgs.Empty);
        }

        public List<string> getTDSDeducteeCategoryList()
        {
            return _tdsServiceHelper.getTDSDeducteeCategoryList();
        }

        public int tdsDeducteeCatName2No(string tdsDeducteeCatName)
        {
            return _tdsServiceHelper.tdsDeducteeCatName2No(tdsDeducteeCatName);
        }

        public string tdsDeducteeCatNo2Name(int tdsDeducteeCatNo)
        {
            // The number is narrowed to short before it is passed to the helper.
            return _tdsServiceHelper.tdsDeducteeCatNo2Name((short)tdsDeducteeCatNo);
        }

        /// <summary>
        /// Queued at Background priority so it runs after the current work, such as a closing
        /// popup, and it goes back only when the navigation stack allows it.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                {
                    NavigationService.Instance.GoBack();
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }


        /// <summary>
        /// Checks rights, then needs modify mode and a known code, then refuses to delete a master
        /// that has transactions. When several dates exist and the shown date is not CurFY, the
        /// user chooses between deleting that date's details and deleting the whole category.
        /// Otherwise a plain confirmation deletes the whole category.
        /// </summary>
        public void deleteRec()
        {
            if (!MasterPolicy.canDelete(_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (!Services.HoBoMasterRights.canDelete(_masterType, _oldName)) return;
            if (_mode != 2 || _code <= 0) return;
            string tranExistsMsg = "";
            if (new MasterService().isTranExistForMaster(_code, MasterConstants.TDS_MAST, ref tranExistsMsg))
            {
                PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(tranExistsMsg) ? "Transactions exist for this master." : tranExistsMsg);
                return;
            }
            if (_tdsService.multipleDateExistInTDSCatDet(_code) && DateWEF.HasValue && DateWEF.Value != CompSettings.CurFY)
            {
                string dateStr = DateWEF.Value.ToString("dd-MM-yyyy");
                PopupService.Instance.ShowMessageWithResult(
                    MessageBoxType.Attention,
                    "Delete TDS Category !",
                    $"Delete data for current date ({dateStr}) or complete Category?",
                    "Current Date Only",
                    "Complete Category",
                    (result) =>
                    {
                        // Result 1 is "Current Date Only" and result 2 is "Complete Category"; any
                        // other result does nothing.
                        if (result == 1)
                        {
                            _tdsService.removeTDSCatDetForDate(_code, DateWEF.Value);
                            PopupService.Instance.ShowSuccess("Deleted", $"TDS details for {dateStr} deleted successfully.", onClose: () =>
                            {
                                backCmdExecute(null);
                            });
                        }
                        else if (result == 2)
                        {
                            string msg = "";
                            if (new MasterService().deleteMasterByCode(_code, ref msg))
                            {
                                PopupService.Instance.ShowSuccess("Deleted", "TDS Category deleted successfully.", onClose: () =>
                                {
                                    backCmdExecute(null);
                                });
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Delete Failed", msg);
                            }
                        }
                    });
            }
            else
            {
                PopupService.Instance.ShowMessageWithResult(
                    MessageBoxType.Attention,
                    "Delete ?",
                    "Delete this master ?",
                    "Yes",
                    "No",
                    (result) =>
                    {
                        // Only "Yes" deletes; the master is removed by code and the form goes back
                        // after the success popup.
                        if (result == 1)
                        {
                            string msg = "";
                            if (new MasterService().deleteMasterByCode(_code, ref msg))
                            {
                                PopupService.Instance.ShowSuccess("Deleted", "TDS Category deleted successfully.", onClose: () =>
                                {
                                    backCmdExecute(null);
                                });
                            }
                            else
                            {
                                PopupService.Instance.ShowError("Delete Failed", msg);
                            }
                        }
                    });
            }
        }

        public string FormTag => "MASTER";
        public int FormState => 0;

        public int InputMode => _mode;

        private bool _keyPressed;
        public bool KeyPressed { get => _keyPressed; set => _keyPressed = value; }

        /// <summary>
        /// Copy, previous and next need a loaded record, so they are enabled only in modify mode;
        /// printing stays disabled.
        /// </summary>
        public bool AllowCopyRec => _mode == 2;
        public bool AllowPrevRec => _mode == 2;
        public bool AllowNextRec => _mode == 2;
        public bool AllowPrintRec => false;
        public bool IsPopupOpen => false;

        public void saveRec() => save(null);
        public void quitRec() { }

        /// <summary>
        /// Codes from 1 to 999 are refused as pre-defined masters. The record is fetched again by
        /// _oldName, so unsaved edits are not copied. It is loaded into a new create-mode page, and
        /// GoBack followed by NavigateTo makes that page take the place of this one.
        /// </summary>
        public void copyRec()
        {
            if (_mode == 2)
            {
                if (string.IsNullOrEmpty(_oldName)) return;
                long currentcode = CommonFnc.masterName2Code(_oldName, MasterConstants.TDS_MAST);
                if (currentcode > 0 && currentcode < 1000) { PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied."); return; }
                var dto = _tdsService.getTDSMastByName(_masterType, _oldName);
                if (dto == null) return;
                var copyPage = new frmTDSMast(1, "");
                copyPage.vm.loadFieldsFromDTO(dto);
                NavigationService.Instance.GoBack();
                NavigationService.Instance.NavigateTo(copyPage);
            }
        }

        /// <summary>
        /// Loads the neighbouring record into this same view model. loadFieldsFromDTO updates _code
        /// and _oldName, so repeated presses keep stepping from the new record. A code of 0 means
        /// there is none.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || _code <= 0) return;
            var masSrv = new MasterService();
            long prevCode = masSrv.getPrevMaster(_oldName, MasterConstants.TDS_MAST);
            if (prevCode != 0)
            {
                string prevName = CommonFnc.masterCode2Name((int)prevCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    var dto = _tdsService.getTDSMastByName(_masterType, prevName);
                    if (dto != null) loadFieldsFromDTO(dto);
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }

        /// <summary>
        /// Mirrors prevRec in the other direction, using getNextMaster.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || _code <= 0) return;
            var masSrv = new MasterService();
            long nextCode = masSrv.getNextMaster(_oldName, MasterConstants.TDS_MAST);
            if (nextCode != 0)
            {
                string nextName = CommonFnc.masterCode2Name((int)nextCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    var dto = _tdsService.getTDSMastByName(_masterType, nextName);
                    if (dto != null) loadFieldsFromDTO(dto);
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
