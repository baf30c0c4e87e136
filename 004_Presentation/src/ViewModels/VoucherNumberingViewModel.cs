/*
 * Backs a WPF form that edits how vouchers of one type and series are numbered. Each choice is
 * held as a display string, which VoucherNumberingService converts to and from stored numbers. The
 * constructor builds the combo-box lists, applies defaults, then overlays any saved configuration
 * through loadData, while the _isLoading flag stops setters from resetting fields as saved values
 * arrive. Selection setters cascade: they announce the computed visibility and label properties,
 * refilter the embedding formats, apply the manual-type freeze and rebuild the sample voucher
 * number. Saving runs the validators in a fixed order and stops at the first failure, then hands a
 * DTO to the service and navigates back or closes the window.
 */
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Services;
using Controller.Constants;


namespace Presentation.ViewModels
{
    /// <summary>
    /// Implements INotifyPropertyChanged by hand. Stored properties go through set, and computed
    /// properties are raised explicitly by the setters whose values they read.
    /// </summary>
    public class VoucherNumberingViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Stores the value and raises PropertyChanged under the calling property's name, which
        /// CallerMemberName supplies. If the value is equal by the type's default comparer, it
        /// returns false and raises nothing. Setters use that result so dependent updates run only
        /// on a real change, and assigning the current value again does not rebuild the sample.
        /// </summary>
        protected bool set<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            return true;
        }
        /// <summary>
        /// Raises PropertyChanged for a computed property, which has no backing field and so is
        /// never announced by set.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Builds the single top-bar entry for this screen. It runs last in the constructor, so
        /// TopMenu is null until then, and the assignment raises no change notification.
        /// </summary>
        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
        {
            new TopBarMenuMasterViewModel
            {
                TitleText = "Voucher Numbering",
                UsedForListing = false,
                ShowStarButton = false,
                StarSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new Commands.RelayCommand(backCmdExectute)
            }
        };
        }
        /// <summary>
        /// Back action shared by the top bar and a successful save. Navigation history comes first.
        /// Only when there is nothing to go back to is the window hosting the command parameter
        /// closed, and if that parameter is not a DependencyObject nothing happens.
        /// </summary>
        private void backCmdExectute(object? obj)
        {
            var nav = Services.NavigationService.Instance;
            if (nav != null && nav.CanGoBack) { nav.GoBack(); return; }
            if (obj is DependencyObject depObj)
            {
                var win = Window.GetWindow(depObj);
                win?.Close();
            }
        }

        // --- Header Info ---
        private string _voucherTypeInfo = "(Voucher Type - Sales : Series - Main)";
        /// <summary>
        /// The initial text is a placeholder that the constructor replaces through
        /// setVoucherTypeInfo.
        /// </summary>
        public string VoucherTypeInfo
        {
            get => _voucherTypeInfo;
            set => set(ref _voucherTypeInfo, value);
        }

        // --- Numbering Type ---
        private string _selectedNumberingType = "";
        /// <summary>
        /// Drives most of the form: only the Automatic type shows the automatic fields, sample,
        /// separator and length controls. The type also decides, through applyManualTypeFreeze,
        /// whether the duplicate/blank options are forced and frozen.
        /// </summary>
        public string SelectedNumberingType
        {
            get => _selectedNumberingType;
            set
            {
                if (set(ref _selectedNumberingType, value))
                {
                    // Leaving the Automatic type resets the embedding fields,
                    // but never while populating saved values.
                    if (_service.numTypeStr2Num(value) != 1 && !_isLoading)
                    {
                        SelectedEmbedDate = _service.embedDateNum2Str(0);
                        SelectedEmbeddingFormat = "";
                        Prefix = "";
                        Suffix = "";
                        DateVchSeparator = "/";
                    }

                    // The visibility properties all read SelectedNumberingType, so each must be
                    // announced here or bound controls keep their old state.
                    onPropertyChanged(nameof(IsDuplicateBlankVisible));
                    onPropertyChanged(nameof(IsAutomaticFieldsVisible));
                    onPropertyChanged(nameof(IsEmbeddingFormatVisibleInAutomatic));
                    onPropertyChanged(nameof(IsPrefixActuallyVisible));
                    onPropertyChanged(nameof(IsSuffixActuallyVisible));
                    onPropertyChanged(nameof(IsSampleVisible));
                    onPropertyChanged(nameof(IsSeparatorVisible));
                    onPropertyChanged(nameof(IsLengthPadCharVisible));
                    applyManualTypeFreeze();
                    // Runs after the resets above, so the sample reflects the cleared prefix,
                    // suffix and separator; for any non-Automatic type it becomes '-'.
                    updateSampleVoucherNo();
                }
            }
        }

        // --- Renumbering Frequency ---
        private string _selectedRenumberingFreq = "";
        /// <summary>
        /// Frequency decides which embedding formats are offered and the wording of the embed and
        /// separator labels.
        /// </summary>
        public string SelectedRenumberingFreq
        {
            get => _selectedRenumberingFreq;
            set
            {
                // Captured before set overwrites the field, so the comparison below sees the
                // previous value.
                string oldValue = _selectedRenumberingFreq;
                if (set(ref _selectedRenumberingFreq, value))
                {
                    onPropertyChanged(nameof(IsEmbeddingFormatVisible));
                    onPropertyChanged(nameof(IsEmbeddingFormatVisibleInAutomatic));
                    onPropertyChanged(nameof(IsDailyFormatInfoVisible));
                    onPropertyChanged(nameof(EmbedDateLabel));
                    onPropertyChanged(nameof(DateVchSeparatorLabel));

                    // If embedding format was previously saved, don't reset it during load
                    if (!string.IsNullOrEmpty(oldValue) && !string.Equals(oldValue, value, StringComparison.OrdinalIgnoreCase))
                    {
                        // Clears only on a real change from a non-empty value, compared
                        // case-insensitively. The first assignment in the constructor starts from
                        // an empty string and so skips this. In loadData the saved format is
                        // assigned after the frequency, so a reset here is overwritten again.
                        SelectedEmbeddingFormat = "";
                    }

                    // Refills EmbeddingFormatList for the new frequency and replaces the selection
                    // if it is no longer listed, so it has to run after the clearing above.
                    updateEmbeddingFormatList();
                    updateSampleVoucherNo();
                }
            }
        }

        // --- Embed Date ---
        private string _selectedEmbedDate = "";
        /// <summary>
        /// Embed date decides whether the date goes before the number (taking the prefix's place),
        /// after it (taking the suffix's place) or not at all. That is why prefix and suffix
        /// enablement are announced here.
        /// </summary>
        public string SelectedEmbedDate
        {
            get => _selectedEmbedDate;
            set
            {
                if (set(ref _selectedEmbedDate, value))
                {
                    onPropertyChanged(nameof(IsEmbeddingFormatVisible));
                    onPropertyChanged(nameof(IsEmbeddingFormatVisibleInAutomatic));
                    onPropertyChanged(nameof(IsDailyFormatInfoVisible));
                    onPropertyChanged(nameof(IsSeparatorVisible));
                    onPropertyChanged(nameof(IsPrefixEnabled));
                    onPropertyChanged(nameof(IsSuffixEnabled));
                    onPropertyChanged(nameof(IsPrefixActuallyVisible));
                    onPropertyChanged(nameof(IsSuffixActuallyVisible));
                    updateSampleVoucherNo();
                }
            }
        }

        // --- Visibility Controls ---
        public bool IsDuplicateBlankVisible => _service.numTypeStr2Num(SelectedNumberingType) == 2;
        public bool IsAutomaticFieldsVisible => _service.numTypeStr2Num(SelectedNumberingType) == 1;
        public bool IsSampleVisible => _service.numTypeStr2Num(SelectedNumberingType) == 1;
        public bool IsEmbeddingFormatVisible
        {
            get
            {
                // Embedding Format visible if Frequency is NOT Daily AND Embed Date is NOT "No Embedding"
                bool freqVisible = _service.frequencyStr2Num(SelectedRenumberingFreq) != (int)enuNumFreqType.Daily;
                bool embedDateVisible = _service.embedDateStr2Num(SelectedEmbedDate) != 0;
                return freqVisible && embedDateVisible;
            }
        }
        /// <summary>
        /// Combined flag for controls that need both the Automatic type and an embedded, non-daily
        /// frequency.
        /// </summary>
        public bool IsEmbeddingFormatVisibleInAutomatic => IsAutomaticFieldsVisible && IsEmbeddingFormatVisible;
        // The daily-format info hint: own frequency + Embed Date not No-Embedding.
        public bool IsDailyFormatInfoVisible
        {
            // Mirrors IsEmbeddingFormatVisible with the frequency test inverted. Whenever
            // embedding is on, exactly one of the format list and the daily hint is visible.
            get
            {
                bool freqDly = _service.frequencyStr2Num(SelectedRenumberingFreq) == (int)enuNumFreqType.Daily;
                bool embedDateVisible = _service.embedDateStr2Num(SelectedEmbedDate) != 0;
                return freqDly && embedDateVisible;
            }
        }
        public bool IsSeparatorVisible
        {
            get
            {
                // Separator visible if Automatic and Embed Date is NOT "No Embedding"
                if (!IsAutomaticFieldsVisible) return false;
                return _service.embedDateStr2Num(SelectedEmbedDate) != 0;
            }
        }
        public bool IsPrefixEnabled
        {
            get
            {
                // Prefix enabled if Embed Date is NOT "Before No."
                return _service.embedDateStr2Num(SelectedEmbedDate) != (int)enuEmbedDateType.BeforeNo;
            }
        }
        /// <summary>
        /// The enabled flags ignore the numbering type; these combine them with Automatic for
        /// controls that must also hide.
        /// </summary>
        public bool IsPrefixActuallyVisible => IsAutomaticFieldsVisible && IsPrefixEnabled;

        public bool IsSuffixEnabled
        {
            get
            {
                // Suffix enabled if Embed Date is NOT "After No."
                return _service.embedDateStr2Num(SelectedEmbedDate) != (int)enuEmbedDateType.AfterNo;
            }
        }
        public bool IsSuffixActuallyVisible => IsAutomaticFieldsVisible && IsSuffixEnabled;

        /// <summary>
        /// Announced by the BookNoEnabled setter, since it has no field of its own.
        /// </summary>
        public bool IsSizeVisible => BookNoEnabled;

        /// <summary>
        /// Announced by both the FixLengthEnabled and SelectedNumberingType setters, since it reads
        /// both.
        /// </summary>
        public bool IsLengthPadCharVisible => FixLengthEnabled && IsAutomaticFieldsVisible;


        /// <summary>
        /// An empty or unrecognised frequency falls through to the daily wording as well.
        /// </summary>
        public string EmbedDateLabel
        {
            get
            {
                int freq = _service.frequencyStr2Num(SelectedRenumberingFreq);
                if (freq == (int)enuNumFreqType.Monthly) return "Embed Month";
                if (freq == (int)enuNumFreqType.Yearly) return "Embed Year";
                return "Embed Date"; // Default for Daily
            }
        }
        /// <summary>
        /// Uses the same frequency mapping as EmbedDateLabel; the frequency setter announces both.
        /// </summary>
        public string DateVchSeparatorLabel
        {
            get
            {
                int freq = _service.frequencyStr2Num(SelectedRenumberingFreq);
                if (freq == (int)enuNumFreqType.Monthly) return "Month & Vch. No. Separator";
                if (freq == (int)enuNumFreqType.Yearly) return "Year & Vch. No. Separator";
                return "Date & Vch. No. Separator"; // Default for Daily
            }
        }

        // --- Duplicate / Blank ---
        private string _selectedDuplicateVoucherNo = "";
        /// <summary>
        /// Plain stored values; applyManualTypeFreeze and loadData may overwrite them.
        /// </summary>
        public string SelectedDuplicateVoucherNo { get => _selectedDuplicateVoucherNo; set => set(ref _selectedDuplicateVoucherNo, value); }

        private string _selectedBlankVoucherNo = "";
        public string SelectedBlankVoucherNo { get => _selectedBlankVoucherNo; set => set(ref _selectedBlankVoucherNo, value); }

        private bool _isDuplicateBlankFrozen = false;
        /// <summary>
        /// While true, the duplicate and blank selections hold the options forced by
        /// applyManualTypeFreeze.
        /// </summary>
        public bool IsDuplicateBlankFrozen { get => _isDuplicateBlankFrozen; set => set(ref _isDuplicateBlankFrozen, value); }


        // --- Embedding Format ---
        private string _selectedEmbeddingFormat = "";
        /// <summary>
        /// The setter does not check the value against EmbeddingFormatList;
        /// updateEmbeddingFormatList does that when the frequency changes.
        /// </summary>
        public string SelectedEmbeddingFormat
        {
            get => _selectedEmbeddingFormat;
            set { if (set(ref _selectedEmbeddingFormat, value)) updateSampleVoucherNo(); }
        }

        // --- Prefix / Suffix ---
        private string _prefix = "";
        /// <summary>
        /// Prefix and Suffix are kept even when hidden or disabled, and onSave sends them as they
        /// are.
        /// </summary>
        public string Prefix
        {
            get => _prefix;
            set { if (set(ref _prefix, value)) updateSampleVoucherNo(); }
        }

        private string _suffix = "";
        public string Suffix
        {
            get => _suffix;
            set { if (set(ref _suffix, value)) updateSampleVoucherNo(); }
        }

        private string _dateVchSeparator = "/";
        /// <summary>
        /// Defaults to '/', and both the numbering-type reset and loadData fall back to that value.
        /// </summary>
        public string DateVchSeparator
        {
            get => _dateVchSeparator;
            set { if (set(ref _dateVchSeparator, value)) updateSampleVoucherNo(); }
        }

        // --- Size / Starting No ---
        private string _size = "0";
        /// <summary>
        /// Book size does not appear in the voucher number, so unlike the neighbouring fields it
        /// does not rebuild the sample.
        /// </summary>
        public string Size { get => _size; set => set(ref _size, value); }

        private string _startingNo = "";
        /// <summary>
        /// Kept as text. parseNum and the validators tolerate commas, and the sample strips them.
        /// </summary>
        public string StartingNo
        {
            get => _startingNo;
            set { if (set(ref _startingNo, value)) updateSampleVoucherNo(); }
        }

        private string _length = "4";
        /// <summary>
        /// Character count of the numeric part when FixLengthEnabled is on. Shorter starting
        /// numbers are left-padded with PadChar up to this count.
        /// </summary>
        public string Length
        {
            get => _length;
            set { if (set(ref _length, value)) updateSampleVoucherNo(); }
        }

        private string _padChar = "0";
        /// <summary>
        /// Only the first character is ever used for padding.
        /// </summary>
        public string PadChar
        {
            get => _padChar;
            set { if (set(ref _padChar, value)) updateSampleVoucherNo(); }
        }

        /// <summary>
        /// Static text; nothing in this class changes it.
        /// </summary>
        public string DailyFormatInfoText { get; set; } = "(Embedding would be done in YYYYMMDD format)";

        // --- Checkbox Backups ---
        private bool _bookNoEnabled;
        /// <summary>
        /// Also drives IsSizeVisible, so that flag is announced with it.
        /// </summary>
        public bool BookNoEnabled { get => _bookNoEnabled; set { if (set(ref _bookNoEnabled, value)) onPropertyChanged(nameof(IsSizeVisible)); } }

        private bool _fixLengthEnabled;
        public bool FixLengthEnabled
        {
            get => _fixLengthEnabled;
            set
            {
                if (set(ref _fixLengthEnabled, value))
                {
                    onPropertyChanged(nameof(IsLengthPadCharVisible));
                    // Switching fixed length on by hand sizes Length to the starting number as
                    // typed. For example, StartingNo '001' gives Length '3', and '1,000' gives '5'
                    // because commas count. During loading the saved NoOfDigits is kept instead.
                    if (!_isLoading && value && !string.IsNullOrWhiteSpace(StartingNo))
                    {
                        Length = StartingNo.Length.ToString();
                    }
                    // Length's own setter already rebuilt the sample when it changed; this call
                    // also covers switching fixed length off.
                    updateSampleVoucherNo();
                }
            }
        }

        // --- Ending No ---
        private bool _specifyEndingNo = false;
        /// <summary>
        /// Checked only at save, where EndingNo must then parse larger than StartingNo.
        /// </summary>
        public bool SpecifyEndingNo { get => _specifyEndingNo; set => set(ref _specifyEndingNo, value); }

        private string _endingNo = "";
        public string EndingNo { get => _endingNo; set => set(ref _endingNo, value); }

        // --- Sample ---
        private string _sampleVoucherNo = "2025-26/001";
        /// <summary>
        /// Placeholder that updateSampleVoucherNo overwrites before the constructor finishes.
        /// </summary>
        public string SampleVoucherNo { get => _sampleVoucherNo; set => set(ref _sampleVoucherNo, value); }

        // --- ComboBox Item Lists ---
        public ObservableCollection<string> NumberingTypeList { get; set; }
        public ObservableCollection<string> DuplicateVoucherNoList { get; set; }
        public ObservableCollection<string> BlankVoucherNoList { get; set; }
        public ObservableCollection<string> RenumberingFreqList { get; set; }
        public ObservableCollection<string> EmbedDateList { get; set; }
        /// <summary>
        /// Filled once in the constructor. Of these lists, only EmbeddingFormatList is rebuilt
        /// later, in place by updateEmbeddingFormatList, so bound combo boxes see the change
        /// through the collection's own notifications.
        /// </summary>
        public ObservableCollection<string> EmbeddingFormatList { get; set; }

        // --- Labels ---
        public string NumberingTypeLabel { get; set; } = "Numbering Type";
        public string DuplicateVoucherNoLabel { get; set; } = "Duplicate Voucher No.";
        public string BlankVoucherNoLabel { get; set; } = "Blank Voucher No.";
        public string RenumberingFreqLabel { get; set; } = "Renumbering Freq.";
        public string EmbeddingFormatLabel { get; set; } = "Embedding Format";
        public string PrefixLabel { get; set; } = "Prefix";
        public string SuffixLabel { get; set; } = "Suffix";
        public string BookNoLabel { get; set; } = "Book No";
        public string SizeLabel { get; set; } = "Size";
        public string StartingNoLabel { get; set; } = "Starting No.";
        public string FixLengthLabel { get; set; } = "Fix Length of Numeric Part";
        public string LengthLabel { get; set; } = "Length";
        public string PadCharLabel { get; set; } = "Pad Char.";
        public string SampleVoucherNoLabel { get; set; } = "Sample Voucher No. -";
        public string SaveButtonText { get; set; } = "Save";

        public string NumberingTypeHint { get; set; } = "Select Type";
        public string DuplicateVoucherNoHint { get; set; } = "Select warning";
        public string BlankVoucherNoHint { get; set; } = "Select warning";
        public string RenumberingFreqHint { get; set; } = "Select frequency";
        public string EmbedDateHint { get; set; } = "Select";
        public string EmbeddingFormatHint { get; set; } = "Select format";
        public string PrefixHint { get; set; } = "Enter prefix";
        public string DateVchSeparatorHint { get; set; } = "/";
        /// <summary>
        /// updateSampleVoucherNo compares Suffix against this text and leaves it out of the sample
        /// when they match.
        /// </summary>
        public string SuffixHint { get; set; } = "Enter Suffix";
        public string StartingNoHint { get; set; } = "Enter Starting No.";

        // --- Commands ---
        public ICommand SaveCommand { get; }

        // --- Internal fields ---
        private VoucherNumberingService _service;
        private int _inputMode;      // 0 = new, 1 = edit
        private int _vchType;
        private int _code;           // mst_vch_series.code
        /// <summary>
        /// Field-by-field copy of the loaded configuration, taken in loadData before any form value
        /// is changed.
        /// </summary>
        private VoucherNumberingDTO _oldDto;
        /// <summary>
        /// True only inside loadData. Setters test it so they do not reset or resize fields while
        /// saved values are applied one by one.
        /// </summary>
        private bool _isLoading;

        /// <summary>
        /// Order matters here. The service must exist before any setter runs. Every list,
        /// EmbeddingFormatList above all, must be built before the defaults, because the frequency
        /// setter clears and refills that list.
        /// </summary>
        public VoucherNumberingViewModel(int inputMode, int vchType, int code)
        {
            _inputMode = inputMode;
            _vchType = vchType;
            _code = code;
            _service = new VoucherNumberingService();

            setVoucherTypeInfo();

            NumberingTypeList = new ObservableCollection<string>
            {
                _service.numTypeNum2Str((int)enuNumType.Automatic),
                _service.numTypeNum2Str((int)enuNumType.Manual),
                _service.numTypeNum2Str((int)enuNumType.NotRequired)
            };

            DuplicateVoucherNoList = new ObservableCollection<string>
            {
                _service.duplicateActionNum2Str((int)enuDuplicateActionType.NotAllowed),
                _service.duplicateActionNum2Str((int)enuDuplicateActionType.Allowed),
                _service.duplicateActionNum2Str((int)enuDuplicateActionType.ErrorIfDuplicated)
            };

            BlankVoucherNoList = new ObservableCollection<string>
            {
                _service.blankActionNum2Str((int)enuBlankActionType.NotAllowed),
                _service.blankActionNum2Str((int)enuBlankActionType.Allowed),
                _service.blankActionNum2Str((int)enuBlankActionType.ErrorIfBlank)
            };

            RenumberingFreqList = new ObservableCollection<string>
            {
                _service.frequencyNum2Str((int)enuNumFreqType.Daily),
                _service.frequencyNum2Str((int)enuNumFreqType.Monthly),
                _service.frequencyNum2Str((int)enuNumFreqType.Yearly)
            };

            EmbedDateList = new ObservableCollection<string>
            {
                _service.embedDateNum2Str((int)enuEmbedDateType.NoEmbedding),
                _service.embedDateNum2Str((int)enuEmbedDateType.BeforeNo),
                _service.embedDateNum2Str((int)enuEmbedDateType.AfterNo)
            };

            EmbeddingFormatList = new ObservableCollection<string>
            {
                _service.embedFormatNum2Str((int)enuEmbedFormatType.EveryDay),
                _service.embedFormatNum2Str((int)enuEmbedFormatType.EveryMonth),
                _service.embedFormatNum2Str((int)enuEmbedFormatType.JanToDec),
                _service.embedFormatNum2Str((int)enuEmbedFormatType.January),
                _service.embedFormatNum2Str((int)enuEmbedFormatType.JanNumeric),
                _service.embedFormatNum2Str((int)enuEmbedFormatType.M)
            };

            // Set defaults
            SelectedNumberingType = _service.numTypeNum2Str((int)enuNumType.Automatic);
            SelectedDuplicateVoucherNo = _service.duplicateActionNum2Str((int)enuDuplicateActionType.Allowed);
            SelectedBlankVoucherNo = _service.blankActionNum2Str((int)enuBlankActionType.NotAllowed);
            // Starting from an empty frequency, this setter does not clear the format. However,
            // updateEmbeddingFormatList replaces the still-empty selection with the first yearly
            // entry.
            SelectedRenumberingFreq = _service.frequencyNum2Str((int)enuNumFreqType.Yearly);
            SelectedEmbedDate = _service.embedDateNum2Str((int)enuEmbedDateType.BeforeNo);
            // Assigned after the frequency, so it overwrites whatever the list refresh picked.
            SelectedEmbeddingFormat = _service.embedFormatNum2Str((int)enuEmbedFormatType.EveryDay);

            // Default for a new series; loadData also falls back to '1' for a saved value of zero
            // or less.
            StartingNo = "1";



            SaveCommand = new RelayCommand(onSave);

            // Runs after the defaults so saved values win; with code 0 the defaults stay.
            loadData();
            // Rebuilt once more so the sample reflects the final combined state after loading.
            updateSampleVoucherNo();
            initializeTopMenu();
        }

        /// <summary>
        /// Builds the header from the voucher type's full name and the series name, which is looked
        /// up from the master name for _code.
        /// </summary>
        private void setVoucherTypeInfo()
        {
            string vchTypeName = Controller.Helpers.CommonFnc.vchType2FullName(_vchType, 0, false);
            string seriesName = Controller.Helpers.CommonFnc.masterName2Series(
                Controller.Helpers.CommonFnc.masterCode2Name(_code));
            VoucherTypeInfo = $"Voucher Type - {vchTypeName}  :  Series - {seriesName}";
        }

        private void loadData()
        {
            if (_code == 0) return; // No series code to load

            _isLoading = true;

            var dto = _service.load(_code);
            // When the service returns nothing, the constructor's defaults remain.
            if (dto != null)
            {
                _oldDto = new VoucherNumberingDTO
                {
                    VSCode = dto.VSCode,
                    VchType = dto.VchType,
                    NumberingType = dto.NumberingType,
                    ReNumFrequency = dto.ReNumFrequency,
                    EmbedDateAsPrefixSuffix = dto.EmbedDateAsPrefixSuffix,
                    AutoEmbedFormat = dto.AutoEmbedFormat,
                    Prefix = dto.Prefix,
                    Suffix = dto.Suffix,
                    EmbbededDateSeparator = dto.EmbbededDateSeparator,
                    StartingNo = dto.StartingNo,
                    NoOfDigits = dto.NoOfDigits,
                    PadChar = dto.PadChar,
                    MaintainBookNo = dto.MaintainBookNo,
                    BookSize = dto.BookSize,
                    FixNumLen = dto.FixNumLen,
                    SpecifyEndingNo = dto.SpecifyEndingNo,
                    EndingNo = dto.EndingNo,
                    WarningBeforeNoOfVchLeft = dto.WarningBeforeNoOfVchLeft,
                    WarningMessage = dto.WarningMessage,
                    DuplicateBillNo = dto.DuplicateBillNo,
                    BlankBillNo = dto.BlankBillNo,
                    BookStartingNo = dto.BookStartingNo
                };

                // Numbering type goes first so the visibility flags and applyManualTypeFreeze
                // already see the saved type. Because _isLoading is set, leaving Automatic here
                // does not wipe the fields that follow.
                SelectedNumberingType = _service.numTypeNum2Str(dto.NumberingType);
                SelectedRenumberingFreq = _service.frequencyNum2Str(dto.ReNumFrequency);
                SelectedEmbedDate = _service.embedDateNum2Str(dto.EmbedDateAsPrefixSuffix);
                // Assigned after the frequency, whose change may have cleared the format or
                // replaced it from the refreshed list.
                SelectedEmbeddingFormat = _service.embedFormatNum2Str(dto.AutoEmbedFormat);

                Prefix = dto.Prefix;
                Suffix = dto.Suffix;
                // An empty saved separator reverts to '/', and a starting number of zero or less
                // becomes '1'.
                DateVchSeparator = string.IsNullOrEmpty(dto.EmbbededDateSeparator) ? "/" : dto.EmbbededDateSeparator;
                StartingNo = dto.StartingNo > 0 ? dto.StartingNo.ToString() : "1";
                PadChar = dto.PadChar;
                BookNoEnabled = dto.MaintainBookNo;
                Size = dto.BookSize.ToString();
                // Set before Length. With _isLoading on, the fixed-length setter leaves Length
                // alone, and Length then takes the saved digit count.
                FixLengthEnabled = dto.FixNumLen;
                Length = dto.NoOfDigits.ToString();
                SpecifyEndingNo = dto.SpecifyEndingNo;
                // A saved ending number of 0 shows as '0', not blank.
                EndingNo = dto.EndingNo.ToString();

                // Assigned last so the saved options replace any that applyManualTypeFreeze forced
                // while the type was set. IsDuplicateBlankFrozen keeps whatever value that call
                // left.
                SelectedDuplicateVoucherNo = _service.duplicateActionNum2Str(dto.DuplicateBillNo);
                SelectedBlankVoucherNo = _service.blankActionNum2Str(dto.BlankBillNo);
            }

            _isLoading = false;
        }

        /// <summary>
        /// Each validator shows its own popup and returns false, so the chain stops at the first
        /// failing field and later fields go unchecked.
        /// </summary>
        private void onSave(object? obj)
        {
            if (!validateRenumberingFreq()) return;
            if (!validateSize()) return;
            if (!validateStartingNo()) return;
            if (!validateLength()) return;
            if (!validateEmbedDate()) return;
            if (!validatePrefix()) return;
            if (!validateSuffix()) return;
            if (!validatePadChar()) return;
            if (!validateSeparator()) return;
            if (!validateEmbeddingFormat()) return;

            // Additional Quotation check
            if (_vchType == (int)enuVoucherType.Quotation || _vchType == (int)enuVoucherType.SalesQuotation)
            {
                // Quotation types must have a number, so Not Required is refused for them whatever
                // the other fields hold.
                if (_service.numTypeStr2Num(SelectedNumberingType) == (int)enuNumType.NotRequired)
                {
                    PopupService.Instance.FieldInvalidMsg("Numbering Type cannot be set to 'Not Required' for Quotation Voucher.", "Validation Error");
                    return;
                }
            }

            // Check EndingNo and StartingNo
            if (SpecifyEndingNo)
            {
                // parseNum falls back to 0, so an empty or non-numeric ending number fails
                // whenever the starting number is zero or more. For example, StartingNo '100' with
                // EndingNo '' gives 0 <= 100. This check applies whatever the numbering type.
                long stNo = parseNum(StartingNo);
                long endNo = parseNum(EndingNo);
                if (endNo <= stNo)
                {
                    PopupService.Instance.FieldInvalidMsg("Ending No. should be greater than Starting No.", "Validation Error");
                    return;
                }
            }

            // Check Total Length at time of save
            if (!validateTotalLength()) return;

            // Every field is sent whether or not it is visible, so values entered under another
            // numbering type or embed mode are stored too. Unparsable numbers become 0, except
            // StartingNo, which becomes 1. NoOfDigits and BookSize are cast from long to int.
            var obj_dto = new VoucherNumberingDTO
            {
                VSCode = _code,
                NumberingType = _service.numTypeStr2Num(SelectedNumberingType),
                ReNumFrequency = _service.frequencyStr2Num(SelectedRenumberingFreq),
                EmbedDateAsPrefixSuffix = _service.embedDateStr2Num(SelectedEmbedDate),
                AutoEmbedFormat = _service.embedFormatStr2Num(SelectedEmbeddingFormat),
                Prefix = Prefix,
                Suffix = Suffix,
                EmbbededDateSeparator = DateVchSeparator,
                StartingNo = parseNum(StartingNo, 1),
                NoOfDigits = (int)parseNum(Length),
                PadChar = PadChar,
                MaintainBookNo = BookNoEnabled,
                BookSize = (int)parseNum(Size),
                FixNumLen = FixLengthEnabled,
                SpecifyEndingNo = SpecifyEndingNo,
                EndingNo = parseNum(EndingNo),
                WarningBeforeNoOfVchLeft = 0,
                VchType = _vchType,
                DuplicateBillNo = _service.duplicateActionStr2Num(SelectedDuplicateVoucherNo),
                BlankBillNo = _service.blankActionStr2Num(SelectedBlankVoucherNo),
                // As the bulk numbering screen: the existing vouchers are offered for renumbering after the save.
                RenumFlag = true
            };

            // Called before CanBeSaved and Save, which receive the same DTO instance.
            _service.SetState(obj_dto, false);

            string errorMsg = "";
            // When CanBeSaved refuses, it fills errorMsg through ref, and that text is shown
            // unchanged.
            if (!_service.CanBeSaved(obj_dto, ref errorMsg))
            {
                PopupService.Instance.FieldInvalidMsg(errorMsg, "Cannot Save");
                return;
            }

            string msg = "";
            if (_service.Save(obj_dto, ref msg, true))
            {
                // Runs only after a successful save. The ask callback receives message then title,
                // while the error and info callbacks receive title then message, matching the
                // argument order of the popup methods they wrap.
                _service.UpdateDependentVchNumTypeConfig(
                    (msg, title) => PopupService.Instance.AskYesNoDefaultNo(msg, title),
                    (title, msg) => PopupService.Instance.ShowError(title, msg),
                    (title, msg) => PopupService.Instance.ShowInfo(title, msg));

                PopupService.Instance.ShowSuccess("Save", "Voucher numbering configuration saved successfully.");
                // The command parameter is passed on so that, when there is no navigation history,
                // the window hosting it closes.
                backCmdExectute(obj);
            }
            else
            {
                // Save reports its reason through msg, which is appended to the error text.
                PopupService.Instance.ShowError("Save Error", "Error saving configuration: " + msg);
            }
        }

        /// <summary>
        /// Rebuilds the format choices for the current frequency. Yearly offers the formats
        /// numbered 1 and 0, in that order. Monthly offers all six, and Daily or an unrecognised
        /// frequency leaves the list empty.
        /// </summary>
        private void updateEmbeddingFormatList()
        {
            EmbeddingFormatList.Clear();
            int freq = _service.frequencyStr2Num(SelectedRenumberingFreq);

            if (freq == (int)enuNumFreqType.Yearly)
            {
                EmbeddingFormatList.Add(_service.embedFormatNum2Str(1));
                EmbeddingFormatList.Add(_service.embedFormatNum2Str(0));
            }
            else if (freq == (int)enuNumFreqType.Monthly)
            {
                EmbeddingFormatList.Add(_service.embedFormatNum2Str((int)enuEmbedFormatType.EveryDay));
                EmbeddingFormatList.Add(_service.embedFormatNum2Str((int)enuEmbedFormatType.EveryMonth));
                EmbeddingFormatList.Add(_service.embedFormatNum2Str((int)enuEmbedFormatType.JanToDec));
                EmbeddingFormatList.Add(_service.embedFormatNum2Str((int)enuEmbedFormatType.January));
                EmbeddingFormatList.Add(_service.embedFormatNum2Str((int)enuEmbedFormatType.JanNumeric));
                EmbeddingFormatList.Add(_service.embedFormatNum2Str((int)enuEmbedFormatType.M));
            }

            // A selection still present in the new list is kept. Otherwise the first entry is
            // chosen, or an empty string when the list is empty, as with Daily. Setting it
            // rebuilds the sample.
            if (!EmbeddingFormatList.Contains(SelectedEmbeddingFormat))
            {
                SelectedEmbeddingFormat = EmbeddingFormatList.Count > 0 ? EmbeddingFormatList[0] : "";
            }
        }

        /// <summary>
        /// Builds a preview of the first voucher number from the current fields. Take Yearly with
        /// the date before the number, format 1 and a financial year spanning 2030 and 2031. With
        /// separator '/', fixed length 3, pad '0' and starting number 1, padding is '00', the embed
        /// is '30-31' and the sample is '30-31/001'.
        /// </summary>
        private void updateSampleVoucherNo()
        {
            // Sample voucher no. only shows for the Automatic type.
            if (!IsAutomaticFieldsVisible)
            {
                SampleVoucherNo = "-";
                return;
            }
            string sampleNo = "";
            // A blank starting number previews as 1. Commas are removed but other characters are
            // kept as typed, unlike validateTotalLength, which parses the number.
            string startStr = string.IsNullOrWhiteSpace(StartingNo) ? "1" : StartingNo.Replace(",", "");
            string padding = "";

            // Padding fills only the gap up to Length, so a longer starting number is neither
            // padded nor cut. An unparsable or non-positive Length means no padding, and a blank
            // PadChar pads with spaces.
            if (FixLengthEnabled && int.TryParse(Length, out int len) && len > 0)
            {
                int currentNumLen = startStr.Length;
                if (currentNumLen < len)
                {
                    padding = new string(string.IsNullOrWhiteSpace(PadChar) ? ' ' : PadChar[0], len - currentNumLen);
                }
            }

            int embedDate = _service.embedDateStr2Num(SelectedEmbedDate);
            if (embedDate != (int)enuEmbedDateType.NoEmbedding)
            {
                // Build date/embedding sample first
                DateTime now = DateTime.Now;
                string embedStr = "";
                int freq = _service.frequencyStr2Num(SelectedRenumberingFreq);

                // Daily embeds today's date as year, two-digit month and two-digit day; for
                // example, 5 March 2030 gives '20300305'.
                if (freq == (int)enuNumFreqType.Daily)
                {
                    string day = now.Day < 10 ? "0" + now.Day : now.Day.ToString();
                    string month = now.Month < 10 ? "0" + now.Month : now.Month.ToString();
                    embedStr = $"{now.Year}{month}{day}";
                }
                else if (freq == (int)enuNumFreqType.Yearly)
                {
                    // Yearly uses the financial-year bounds. When they fall in different calendar
                    // years, format 1 gives two-digit years such as '30-31', and any other format
                    // gives '2030-31'. Within one calendar year the result is '30' or '2030'.
                    DateTime yStart = Controller.Helpers.CommonFnc.getFinancialYearStartDate();
                    DateTime yEnd = Controller.Helpers.CommonFnc.getFinancialYearEndDate();
                    int sYear = yStart.Year;
                    int eYear = yEnd.Year;

                    int fmt = _service.embedFormatStr2Num(SelectedEmbeddingFormat);
                    if (sYear != eYear)
                    {
                        if (fmt == 1)
                            embedStr = sYear.ToString().Substring(2) + "-" + eYear.ToString().Substring(2);
                        else
                            embedStr = $"{sYear}-{eYear.ToString().Substring(2)}";
                    }
                    else
                    {
                        if (fmt == 1)
                            embedStr = sYear.ToString().Substring(2);
                        else
                            embedStr = sYear.ToString(); // standard
                    }
                }
                else if (freq == (int)enuNumFreqType.Monthly)
                {
                    // Monthly text comes from the shared helper, which receives the selected
                    // format string as shown in the list.
                    embedStr = Controller.Helpers.CommonFnc.getMonthFormatSample(SelectedEmbeddingFormat, now);
                }

                // A date before the number takes the prefix's position, so Prefix is left out. The
                // separator is skipped when blank or whitespace, and a Suffix equal to SuffixHint
                // is ignored.
                if (embedDate == (int)enuEmbedDateType.BeforeNo)
                {
                    sampleNo = embedStr;
                    if (!string.IsNullOrWhiteSpace(DateVchSeparator)) sampleNo += DateVchSeparator;
                    sampleNo += padding + startStr;
                    if (!string.IsNullOrWhiteSpace(Suffix) && Suffix != SuffixHint) sampleNo += Suffix.Trim();
                }
                else if (embedDate == (int)enuEmbedDateType.AfterNo)
                {
                    // A date after the number takes the suffix's position, so Suffix is left out
                    // here.
                    if (!string.IsNullOrWhiteSpace(Prefix)) sampleNo = Prefix.Trim();
                    sampleNo += padding + startStr;
                    if (!string.IsNullOrWhiteSpace(DateVchSeparator)) sampleNo += DateVchSeparator;
                    sampleNo += embedStr;
                }
            }
            else
            {
                // With no embedding, the sample is prefix, padded number and suffix, each part
                // trimmed.
                if (!string.IsNullOrWhiteSpace(Prefix)) sampleNo = Prefix.Trim();
                sampleNo += padding + startStr;
                if (!string.IsNullOrWhiteSpace(Suffix) && Suffix != SuffixHint) sampleNo += Suffix.Trim();
            }

            // Limit sample to 25 characters similar to voucher max length
            if (sampleNo.Length > 25) sampleNo = sampleNo.Substring(0, 25);

            // The sample was cut to its first 25 characters just before this, matching the limit
            // validateTotalLength enforces; an empty result shows '-'.
            SampleVoucherNo = string.IsNullOrWhiteSpace(sampleNo) ? "-" : sampleNo;
        }

        /// <summary>
        /// For Manual numbering on quotation, sales quotation or call receipt vouchers, forces the
        /// error-on-duplicate and error-on-blank options and sets the frozen flag. In every other
        /// case it only clears the flag, and the selections keep their current values.
        /// </summary>
        private void applyManualTypeFreeze()
        {
            if (_service.numTypeStr2Num(SelectedNumberingType) == (int)enuNumType.Manual)
            {
                if (_vchType == (int)enuVoucherType.Quotation ||
                    _vchType == (int)enuVoucherType.SalesQuotation ||
                    _vchType == VoucherConstants.CALL_RECEIPT)
                {
                    SelectedDuplicateVoucherNo = _service.duplicateActionNum2Str((int)enuDuplicateActionType.ErrorIfDuplicated);
                    SelectedBlankVoucherNo = _service.blankActionNum2Str((int)enuBlankActionType.ErrorIfBlank);
                    IsDuplicateBlankFrozen = true;
                    return;
                }
            }

            IsDuplicateBlankFrozen = false;
        }


        /// <summary>
        /// Every validator passes for non-Automatic types, since their fields are hidden then. Here
        /// an empty or unrecognised frequency string fails.
        /// </summary>
        public bool validateRenumberingFreq()
        {
            if (!IsAutomaticFieldsVisible) return true; // Not required for manual

            int freq = _service.frequencyStr2Num(SelectedRenumberingFreq);
            if (freq != (int)enuNumFreqType.Daily && freq != (int)enuNumFreqType.Monthly && freq != (int)enuNumFreqType.Yearly)
            {
                PopupService.Instance.FieldInvalidMsg("Renumbering Frequency not selected.", "Validation Error");
                return false;
            }
            return true;
        }

        public bool validateSize()
        {
            if (!BookNoEnabled || !IsAutomaticFieldsVisible) return true;

            int szVal = 0;
            // Commas and surrounding spaces are dropped, so '1,000' reads as 1000. Unparsable text
            // counts as 0 and is rejected like a zero or negative size. The check applies only
            // when book numbers are kept.
            if (int.TryParse(Size?.Replace(",", "").Trim(), out int parsedSize))
            {
                szVal = parsedSize;
            }

            if (szVal <= 0)
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Book Size.", "Validation Error");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shared lenient parser: strips commas and spaces, and returns the fallback for null,
        /// empty, non-numeric or out-of-range text. For example, '1,250' gives 1250 and 'abc' gives
        /// the fallback.
        /// </summary>
        private static long parseNum(string? text, long fallback = 0)
            => long.TryParse(text?.Replace(",", "").Trim(), out var v) ? v : fallback;
        public bool validateStartingNo()
        {
            if (!IsAutomaticFieldsVisible) return true;

            int sNoVal = 0;
            // Parsed as int here while onSave stores a long, so a starting number beyond int
            // range, such as '3000000000', is rejected.
            if (int.TryParse(StartingNo?.Replace(",", "").Trim(), out int parsedNo))
            {
                sNoVal = parsedNo;
            }

            if (sNoVal <= 0)
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Starting No.", "Validation Error");
                return false;
            }
            return true;
        }

        public bool validateLength()
        {
            if (!IsAutomaticFieldsVisible) return true;

            if (!FixLengthEnabled) return true;

            int lenVal = 0;
            // No comma stripping here, so '1,0' fails to parse and is treated as zero.
            if (int.TryParse(Length, out int parsedLen))
            {
                lenVal = parsedLen;
            }

            if (lenVal <= 0)
            {
                PopupService.Instance.FieldInvalidMsg("Total Digits of Numeric Characters can't be zero.", "Validation Error");
                return false;
            }
            return true;
        }

        public bool validateEmbedDate()
        {
            if (!IsAutomaticFieldsVisible) return true;

            // For Call Receipt (vchType 29), embedding is compulsory.
            if (_service.embedDateStr2Num(SelectedEmbedDate) == (int)enuEmbedDateType.NoEmbedding && _vchType == VoucherConstants.CALL_RECEIPT)
            {
                PopupService.Instance.FieldInvalidMsg(
                    "Embedding is must in Call Receipt voucher.",
                    "Validation Error");
                return false;
            }
            return true;
        }

        public bool validatePrefix()
        {
            if (!IsAutomaticFieldsVisible) return true;
            // Skipped when the date is embedded before the number, since the prefix is not used
            // then.
            if (!IsPrefixEnabled) return true;

            // Matches 'temp' anywhere and in any letter case, so 'Temporary/' and 'ATEMP' are both
            // refused.
            if (!string.IsNullOrEmpty(Prefix) && Prefix.IndexOf("temp", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                PopupService.Instance.FieldInvalidMsg("'TEMP' is not allowed in Prefix.", "Validation Error");
                return false;
            }

            // Symbol check specific to GST India and specific voucher types
            if (Controller.Constants.CompSettings.ApplicableGSTIndia)
            {
                if (_vchType == (int)enuVoucherType.Purchase ||
                    _vchType == (int)enuVoucherType.Sales ||
                    _vchType == (int)enuVoucherType.PurchaseOrder ||
                    _vchType == (int)enuVoucherType.SalesOrder)
                {
                    // GST India rule for purchase, sales, purchase order and sales order vouchers
                    // only; the helper decides which symbols pass.
                    if (!Controller.Helpers.CommonFnc.CheckForSymBolsInVchNo(Prefix))
                    {
                        PopupService.Instance.FieldInvalidMsg("Only '/' or '-' symbols can be used in Voucher No.", "Validation Error");
                        return false;
                    }
                }
            }
            return true;
        }

        public bool validateSuffix()
        {
            if (!IsAutomaticFieldsVisible) return true;
            // Skipped when the date is embedded after the number, since the suffix is not used
            // then.
            if (!IsSuffixEnabled) return true;
            if (!string.IsNullOrEmpty(Suffix) && Suffix.IndexOf("temp", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                PopupService.Instance.FieldInvalidMsg("'TEMP' is not allowed in Suffix.", "Validation Error");
                return false;
            }

            if (Controller.Constants.CompSettings.ApplicableGSTIndia)
            {
                if (_vchType == (int)enuVoucherType.Purchase ||
                    _vchType == (int)enuVoucherType.Sales ||
                    _vchType == (int)enuVoucherType.PurchaseOrder ||
                    _vchType == (int)enuVoucherType.SalesOrder)
                {
                    if (!Controller.Helpers.CommonFnc.CheckForSymBolsInVchNo(Suffix))
                    {
                        PopupService.Instance.FieldInvalidMsg("Only '/' or '-' symbols can be used in Voucher No.", "Validation Error");
                        return false;
                    }
                }
            }

            return true;
        }

        public bool validatePadChar()
        {
            if (!IsAutomaticFieldsVisible) return true;
            if (!FixLengthEnabled) return true;

            if (!string.IsNullOrEmpty(PadChar))
            {
                // Only the first character matters, as in the padding code: letters, digits and
                // space pass. An empty PadChar skips these checks, and the sample then pads with
                // spaces.
                char padCh = PadChar[0];
                if (!char.IsLetterOrDigit(padCh) && padCh != '0' && padCh != ' ')
                {
                    PopupService.Instance.FieldInvalidMsg("Invalid Pad Character.", "Validation Error");
                    return false;
                }

                if (Controller.Constants.CompSettings.ApplicableGSTIndia)
                {
                    if (_vchType == (int)enuVoucherType.Purchase ||
                        _vchType == (int)enuVoucherType.Sales ||
                        _vchType == (int)enuVoucherType.PurchaseOrder ||
                        _vchType == (int)enuVoucherType.SalesOrder)
                    {
                        if (!Controller.Helpers.CommonFnc.CheckForSymBolsInVchNo(PadChar))
                        {
                            PopupService.Instance.FieldInvalidMsg("Only '/' or '-' symbols can be used in Voucher No.", "Validation Error");
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        public bool validateSeparator()
        {
            if (!IsAutomaticFieldsVisible) return true;
            // The separator appears only with an embedded date, so it is not checked otherwise.
            if (_service.embedDateStr2Num(SelectedEmbedDate) == (int)enuEmbedDateType.NoEmbedding) return true;

            if (Controller.Constants.CompSettings.ApplicableGSTIndia)
            {
                if (_vchType == (int)enuVoucherType.Purchase ||
                    _vchType == (int)enuVoucherType.Sales ||
                    _vchType == (int)enuVoucherType.PurchaseOrder ||
                    _vchType == (int)enuVoucherType.SalesOrder)
                {
                    if (!Controller.Helpers.CommonFnc.CheckForSymBolsInVchNo(DateVchSeparator))
                    {
                        PopupService.Instance.FieldInvalidMsg("Only '/' or '-' can be used in Voucher No.", "Validation Error");
                        return false;
                    }
                }
            }
            return true;
        }

        public bool validateEmbeddingFormat()
        {
            if (!IsAutomaticFieldsVisible) return true;
            // Daily has an empty format list, so only Monthly and Yearly with an embedded date
            // need a selection.
            if (_service.embedDateStr2Num(SelectedEmbedDate) == (int)enuEmbedDateType.NoEmbedding ||
                _service.frequencyStr2Num(SelectedRenumberingFreq) == (int)enuNumFreqType.Daily)
            {
                return true;
            }

            if (string.IsNullOrWhiteSpace(SelectedEmbeddingFormat))
            {
                PopupService.Instance.FieldInvalidMsg("Invalid Embedding Format.", "Validation Error");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Estimates the voucher number length using fixed-width date placeholders: 8 characters
        /// for daily and 5 for yearly and monthly. For example, no embedding, Prefix 'INV/', Length
        /// 6, StartingNo '1' and Suffix '/A' give 4 + 5 + 1 + 2 = 12, within 25.
        /// </summary>
        public bool validateTotalLength()
        {
            if (!IsAutomaticFieldsVisible) return true;

            // The number is parsed and printed back, so '007' becomes '7' before padding and
            // commas disappear; unparsable text counts as 1.
            long stNoVal = parseNum(StartingNo, 1);

            string startNo = stNoVal.ToString();
            string padding = "";

            if (FixLengthEnabled && int.TryParse(Length, out int lenDigits) && lenDigits > 0)
            {
                if (startNo.Length < lenDigits)
                {
                    padding = new string(string.IsNullOrWhiteSpace(PadChar) ? ' ' : PadChar[0], lenDigits - startNo.Length);
                }
            }

            string finalStr = "";
            int embedDate = _service.embedDateStr2Num(SelectedEmbedDate);
            if (embedDate != (int)enuEmbedDateType.NoEmbedding)
            {
                string embedStr = "";
                int freq = _service.frequencyStr2Num(SelectedRenumberingFreq);
                if (freq == (int)enuNumFreqType.Daily) embedStr = "YYYYMMDD";
                else if (freq == (int)enuNumFreqType.Yearly) embedStr = "YY-YY";
                else if (freq == (int)enuNumFreqType.Monthly) embedStr = "MMMYY";

                // Unlike the sample, Prefix and Suffix are not trimmed here, and the separator
                // counts even when it is whitespace. A Suffix equal to the hint text is also
                // counted.
                if (embedDate == (int)enuEmbedDateType.BeforeNo)
                {
                    finalStr = embedStr + DateVchSeparator + padding + startNo + Suffix;
                }
                else
                {
                    // Any embed value other than before-number reaches this branch and is measured
                    // as date-after-number.
                    finalStr = Prefix + padding + startNo + DateVchSeparator + embedStr;
                }
            }
            else
            {
                finalStr = Prefix + padding + startNo + Suffix;
            }

            if (finalStr.Length > 25)
            {
                PopupService.Instance.FieldInvalidMsg($"Total Characters of Voucher No. can't exceed 25. Current: {finalStr.Length}", "Validation Error");
                return false;
            }

            return true;
        }
    }
}
