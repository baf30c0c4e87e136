/*
 * Drives a settings screen that picks which of twenty optional fields and five transport fields
 * print on a standard invoice, working directly on a shared StdConfigDTO. The constructor attaches
 * or creates the config's InvOtherInfo, builds the dropdown choices and the top bar, then copies
 * the stored flags into bindable properties through loadFromDto. Edits stay in this object until
 * saveToDto copies them back. The back command and the save command both do that, but only save
 * also runs the persist callback. The dropdown choice controls whether the checkboxes are editable
 * and is stored as PrintOF, and transport flags are written back only for voucher types that
 * IsTransportFieldsVisible admits.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Domain.DTOs;
using Presentation.Commands;
using Presentation.Helpers;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for Optional and Transport Field Printing configuration.
    /// Manages which optional and transport fields of a standard invoice are printed.
    /// </summary>
    public class FrmOFPrintingViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// These two display texts are also the stored state: isAsMentionedBelow compares the
        /// selection with the second one using ordinal equality, so editing either text changes how
        /// PrintOF is loaded and saved.
        /// </summary>
        private const string AS_PER_VCH_SERIES = "As specified in Voucher Series Configuration";
        private const string AS_MENTIONED_BELOW = "As Mentioned Below";

        /// <summary>
        /// Voucher type passed to the constructor; it is read only by IsTransportFieldsVisible and
        /// never changes afterwards.
        /// </summary>
        private int _vchType;
        /// <summary>
        /// Caller's config object, edited in place rather than copied; when it is null, loading
        /// falls back to defaults and saveToDto writes nothing.
        /// </summary>
        private StdConfigDTO _stdDocConfig;
        /// <summary>
        /// Same reference as _stdDocConfig.InvOtherInfo, so writes through this field land in the
        /// caller's config.
        /// </summary>
        private StdInvOtherInfoDTO _otherInfo;
        /// <summary>
        /// Optional callback run only by saveExecute, after the DTO has been updated; the back
        /// command never calls it.
        /// </summary>
        private Action _persistCallback;

        /// <summary>
        /// Holds the dropdown selection, normally one of the two constants above.
        /// </summary>
        private string _printFieldsToBeShown;
        /// <summary>
        /// Backing value for EnableAll; loadFromDto assigns it directly so the setter's bulk
        /// overwrite of every flag does not run during loading.
        /// </summary>
        private bool _enableAll;

        /// <summary>
        /// Print flags for the twenty optional fields, offset by one against the DTO:
        /// OptionalField1 pairs with OF0 and OptionalField20 with OF19.
        /// </summary>
        private bool _optionalField1;
        private bool _optionalField2;
        private bool _optionalField3;
        private bool _optionalField4;
        private bool _optionalField5;
        private bool _optionalField6;
        private bool _optionalField7;
        private bool _optionalField8;
        private bool _optionalField9;
        private bool _optionalField10;
        private bool _optionalField11;
        private bool _optionalField12;
        private bool _optionalField13;
        private bool _optionalField14;
        private bool _optionalField15;
        private bool _optionalField16;
        private bool _optionalField17;
        private bool _optionalField18;
        private bool _optionalField19;
        private bool _optionalField20;

        private int _noOfFld;

        /// <summary>
        /// Transport print flags, paired with the DTO as GRRRNo to PrintGRNo, Transport to
        /// PrintTransport, VehicleNo to PrintVehicle, Station to PrintStation and EWayBillNo to
        /// PrintEWayBillNo.
        /// </summary>
        private bool _grrrNo;
        private bool _transport;
        private bool _vehicleNo;
        private bool _station;
        private bool _eWayBillNo;

        /// <summary>
        /// Single-item collection that feeds the shared top bar with this screen's title, icons and
        /// back command.
        /// </summary>
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised after both back and save so the hosting view can close or navigate away; it
        /// carries no data.
        /// </summary>
        public event EventHandler BackRequested;

        /// <summary>
        /// Chains to voucher type 0 with no config, so _otherInfo is null, the selection starts at
        /// AS_PER_VCH_SERIES and every flag stays false.
        /// </summary>
        public FrmOFPrintingViewModel() : this(0)
        {
        }

        /// <summary>
        /// Same as the parameterless form but with a real voucher type, which still affects
        /// IsTransportFieldsVisible even though there is nothing to load or save.
        /// </summary>
        public FrmOFPrintingViewModel(int vchType) : this(vchType, null, null)
        {
        }

        // Configurable labels for user-defined fields
        private string _optionalFieldName1 = "Optional Field 1";
        private string _optionalFieldName2 = "Optional Field 2";
        private string _optionalFieldName3 = "Optional Field 3";
        private string _optionalFieldName4 = "Optional Field 4";
        private string _optionalFieldName5 = "Optional Field 5";
        private string _optionalFieldName6 = "Optional Field 6";
        private string _optionalFieldName7 = "Optional Field 7";
        private string _optionalFieldName8 = "Optional Field 8";
        private string _optionalFieldName9 = "Optional Field 9";
        private string _optionalFieldName10 = "Optional Field 10";
        private string _optionalFieldName11 = "Optional Field 11";
        private string _optionalFieldName12 = "Optional Field 12";
        private string _optionalFieldName13 = "Optional Field 13";
        private string _optionalFieldName14 = "Optional Field 14";
        private string _optionalFieldName15 = "Optional Field 15";
        private string _optionalFieldName16 = "Optional Field 16";
        private string _optionalFieldName17 = "Optional Field 17";
        private string _optionalFieldName18 = "Optional Field 18";
        private string _optionalFieldName19 = "Optional Field 19";
        private string _optionalFieldName20 = "Optional Field 20";

        /// <summary>
        /// Every row starts Collapsed, so a field's row stays hidden until its OptionalFieldVisible
        /// property is set to Visible.
        /// </summary>
        private Visibility _optionalFieldVisible1 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible2 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible3 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible4 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible5 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible6 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible7 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible8 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible9 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible10 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible11 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible12 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible13 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible14 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible15 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible16 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible17 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible18 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible19 = Visibility.Collapsed;
        private Visibility _optionalFieldVisible20 = Visibility.Collapsed;

        /// <summary>
        /// Runs in a fixed order: store inputs, make sure InvOtherInfo exists, build commands and
        /// lists, then load. Loading comes last so the notifications it raises find everything
        /// ready.
        /// </summary>
        public FrmOFPrintingViewModel(int vchType, StdConfigDTO stdDocConfig, Action persistCallback = null)
        {
            _vchType = vchType;
            _stdDocConfig = stdDocConfig;
            _persistCallback = persistCallback;

            // Creating a missing InvOtherInfo changes the caller's config object; as a result,
            // whenever a config is supplied, _otherInfo is never null and saveToDto has a target.
            if (_stdDocConfig != null && _stdDocConfig.InvOtherInfo == null)
            {
                _stdDocConfig.InvOtherInfo = new StdInvOtherInfoDTO();
            }
            // The null-conditional leaves _otherInfo null only when no config was passed.
            _otherInfo = _stdDocConfig?.InvOtherInfo;

            SaveCommand = new RelayCommand(saveExecute, null);

            // Order here is the order shown in the dropdown; the selection is matched by text, not
            // by index.
            PrintFieldsToBeShownList = new ObservableCollection<string>
            {
                AS_PER_VCH_SERIES,
                AS_MENTIONED_BELOW
            };

            // The back button is bound here; it saves into the DTO in memory but does not persist.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Optional and Transport field printing Config",
                    UsedForListing = false,
                    ShowStarButton = false,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute, null)
                }
            };

            // With a DTO the stored state is loaded; without one only the selection gets a
            // default, and the flags keep their field defaults of false.
            if (_otherInfo != null)
                loadFromDto();
            else
                PrintFieldsToBeShown = AS_PER_VCH_SERIES;
        }

        /// <summary>
        /// Copies edits into the shared DTO before signalling, so the caller's object reflects them
        /// even though the persist callback is never run on this path.
        /// </summary>
        private void backCmdExecute(object obj)
        {
            saveToDto();
            BackRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Order matters: the DTO is updated first so the persist callback sees the new values, and
        /// BackRequested is raised last so the screen closes only after persisting.
        /// </summary>
        private void saveExecute(object parameter)
        {
            saveToDto();
            _persistCallback?.Invoke();
            BackRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Reverse of saveToDto: PrintOF true selects AS_MENTIONED_BELOW, and false or a missing
        /// config selects AS_PER_VCH_SERIES. Setting the selection also raises IsFieldsEnabled.
        /// </summary>
        private void loadFromDto()
        {
            PrintFieldsToBeShown = (_stdDocConfig != null && _stdDocConfig.PrintOF)
                ? AS_MENTIONED_BELOW
                : AS_PER_VCH_SERIES;

            // Each assignment goes through the property setter, so every checkbox is notified; for
            // example, OF0 true checks OptionalField1.
            OptionalField1 = _otherInfo.OF0;
            OptionalField2 = _otherInfo.OF1;
            OptionalField3 = _otherInfo.OF2;
            OptionalField4 = _otherInfo.OF3;
            OptionalField5 = _otherInfo.OF4;
            OptionalField6 = _otherInfo.OF5;
            OptionalField7 = _otherInfo.OF6;
            OptionalField8 = _otherInfo.OF7;
            OptionalField9 = _otherInfo.OF8;
            OptionalField10 = _otherInfo.OF9;
            OptionalField11 = _otherInfo.OF10;
            OptionalField12 = _otherInfo.OF11;
            OptionalField13 = _otherInfo.OF12;
            OptionalField14 = _otherInfo.OF13;
            OptionalField15 = _otherInfo.OF14;
            OptionalField16 = _otherInfo.OF15;
            OptionalField17 = _otherInfo.OF16;
            OptionalField18 = _otherInfo.OF17;
            OptionalField19 = _otherInfo.OF18;
            OptionalField20 = _otherInfo.OF19;

            // Transport flags are loaded whatever the voucher type, even though saveToDto writes
            // them back only when transport fields are visible.
            GRRRNo = _otherInfo.PrintGRNo;
            Transport = _otherInfo.PrintTransport;
            VehicleNo = _otherInfo.PrintVehicle;
            Station = _otherInfo.PrintStation;
            EWayBillNo = _otherInfo.PrintEWayBillNo;

            // EnableAll is derived from the loaded flags. For example, with all twenty optional
            // flags true on a voucher type whose transport fields are hidden, it becomes true even
            // if every transport flag is false.
            _enableAll = allFieldsEnabled();
            onPropertyChanged(nameof(EnableAll));
        }

        /// <summary>
        /// Returns true only if all twenty optional flags are set and, when transport fields are
        /// visible, all five transport flags too; a single false flag makes it false.
        /// </summary>
        private bool allFieldsEnabled()
        {
            bool optionalOk =
                OptionalField1 && OptionalField2 && OptionalField3 && OptionalField4 && OptionalField5 &&
                OptionalField6 && OptionalField7 && OptionalField8 && OptionalField9 && OptionalField10 &&
                OptionalField11 && OptionalField12 && OptionalField13 && OptionalField14 && OptionalField15 &&
                OptionalField16 && OptionalField17 && OptionalField18 && OptionalField19 && OptionalField20;

            // Hidden transport fields are ignored, so their stored values cannot hold the master
            // checkbox off.
            if (!IsTransportFieldsVisible) return optionalOk;

            return optionalOk && GRRRNo && Transport && VehicleNo && Station && EWayBillNo;
        }

        /// <summary>
        /// Copies view-model state back into the shared DTO without persisting it; the caller's
        /// callback does that after a save.
        /// </summary>
        private void saveToDto()
        {
            // With no config there is nothing to write to, so edits made without a config are
            // dropped.
            if (_stdDocConfig == null || _otherInfo == null) return;

            // PrintOF is true only when the selection matches AS_MENTIONED_BELOW exactly; null,
            // blank or any other text stores false.
            _stdDocConfig.PrintOF = isAsMentionedBelow;

            // Optional flags are written back even when the selection disables the checkboxes, so
            // the ticks survive a switch back to AS_MENTIONED_BELOW.
            _otherInfo.OF0 = OptionalField1;
            _otherInfo.OF1 = OptionalField2;
            _otherInfo.OF2 = OptionalField3;
            _otherInfo.OF3 = OptionalField4;
            _otherInfo.OF4 = OptionalField5;
            _otherInfo.OF5 = OptionalField6;
            _otherInfo.OF6 = OptionalField7;
            _otherInfo.OF7 = OptionalField8;
            _otherInfo.OF8 = OptionalField9;
            _otherInfo.OF9 = OptionalField10;
            _otherInfo.OF10 = OptionalField11;
            _otherInfo.OF11 = OptionalField12;
            _otherInfo.OF12 = OptionalField13;
            _otherInfo.OF13 = OptionalField14;
            _otherInfo.OF14 = OptionalField15;
            _otherInfo.OF15 = OptionalField16;
            _otherInfo.OF16 = OptionalField17;
            _otherInfo.OF17 = OptionalField18;
            _otherInfo.OF18 = OptionalField19;
            _otherInfo.OF19 = OptionalField20;

            // For voucher types without transport fields, the DTO's transport flags are left as
            // they were, not cleared.
            if (IsTransportFieldsVisible)
            {
                _otherInfo.PrintGRNo = GRRRNo;
                _otherInfo.PrintTransport = Transport;
                _otherInfo.PrintVehicle = VehicleNo;
                _otherInfo.PrintStation = Station;
                _otherInfo.PrintEWayBillNo = EWayBillNo;
            }
        }

        /// <summary>
        /// Single raise point for every change notification in this class; it does nothing when no
        /// view is listening.
        /// </summary>
        protected void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public ObservableCollection<string> PrintFieldsToBeShownList { get; set; }

        /// <summary>
        /// Dropdown selection that also decides whether the field checkboxes are editable.
        /// </summary>
        public string PrintFieldsToBeShown
        {
            get => _printFieldsToBeShown;
            set
            {
                // The equality guard stops repeated notifications when the binding writes back the
                // same value.
                if (_printFieldsToBeShown == value) return;
                _printFieldsToBeShown = value;
                onPropertyChanged(nameof(PrintFieldsToBeShown));
                // IsFieldsEnabled has no setter of its own, so it must be raised here or the
                // checkboxes would not enable or disable when the selection changes.
                onPropertyChanged(nameof(IsFieldsEnabled));
            }
        }

        /// <summary>
        /// Ordinal comparison means case or spacing differences do not match.
        /// </summary>
        private bool isAsMentionedBelow =>
            string.Equals(PrintFieldsToBeShown, AS_MENTIONED_BELOW, StringComparison.Ordinal);

        /// <summary>
        /// Checkboxes are editable only when fields are chosen on this screen rather than taken
        /// from the voucher series.
        /// </summary>
        public bool IsFieldsEnabled => isAsMentionedBelow;

        /// <summary>
        /// Recomputed on every read, but it depends only on _vchType, which is fixed after
        /// construction, so the answer never changes and no notification is raised. It is false
        /// when CommonFnc.checkFaVchByRepId returns true for the type or when the type is one of
        /// the eight listed constants.
        /// </summary>
        public bool IsTransportFieldsVisible =>
            !Controller.Helpers.CommonFnc.checkFaVchByRepId(_vchType)
            && _vchType != VoucherConstants.SALE_ORDER
            && _vchType != VoucherConstants.SALE_RETURN
            && _vchType != VoucherConstants.MATERIAL_RECEIPT
            && _vchType != VoucherConstants.STOCK_TRANSFER
            && _vchType != VoucherConstants.JOURNAL
            && _vchType != VoucherConstants.DR_NOTE
            && _vchType != VoucherConstants.CR_NOTE
            && _vchType != VoucherConstants.PAYMENT;

        /// <summary>
        /// Master checkbox. Setting it overwrites every flag with the same value, even if the value
        /// is unchanged, so a checked EnableAll set to true again re-checks all fields.
        /// </summary>
        public bool EnableAll
        {
            get => _enableAll;
            set
            {
                _enableAll = value;
                onPropertyChanged(nameof(EnableAll));
                // Changing one field later does not recompute _enableAll; only loadFromDto derives
                // it from the flags.
                setAllFieldsEnabled(value);
            }
        }

        /// <summary>
        /// Pushes one value into all optional flags through their setters, so each checkbox gets
        /// its own notification.
        /// </summary>
        private void setAllFieldsEnabled(bool enabled)
        {
            OptionalField1 = enabled; OptionalField2 = enabled; OptionalField3 = enabled;
            OptionalField4 = enabled; OptionalField5 = enabled; OptionalField6 = enabled;
            OptionalField7 = enabled; OptionalField8 = enabled; OptionalField9 = enabled;
            OptionalField10 = enabled; OptionalField11 = enabled; OptionalField12 = enabled;
            OptionalField13 = enabled; OptionalField14 = enabled; OptionalField15 = enabled;
            OptionalField16 = enabled; OptionalField17 = enabled; OptionalField18 = enabled;
            OptionalField19 = enabled; OptionalField20 = enabled;

            // For voucher types without transport fields, their flags keep their loaded values
            // instead of following the master checkbox.
            if (!IsTransportFieldsVisible) return;

            GRRRNo = enabled;
            Transport = enabled;
            VehicleNo = enabled;
            Station = enabled;
            EWayBillNo = enabled;
        }

        /// <summary>
        /// Setters raise a notification on every assignment, with no equality check, which is why
        /// bulk updates refresh every checkbox.
        /// </summary>
        public bool OptionalField1 { get => _optionalField1; set { _optionalField1 = value; onPropertyChanged(nameof(OptionalField1)); } }
        public bool OptionalField2 { get => _optionalField2; set { _optionalField2 = value; onPropertyChanged(nameof(OptionalField2)); } }
        public bool OptionalField3 { get => _optionalField3; set { _optionalField3 = value; onPropertyChanged(nameof(OptionalField3)); } }
        public bool OptionalField4 { get => _optionalField4; set { _optionalField4 = value; onPropertyChanged(nameof(OptionalField4)); } }
        public bool OptionalField5 { get => _optionalField5; set { _optionalField5 = value; onPropertyChanged(nameof(OptionalField5)); } }
        public bool OptionalField6 { get => _optionalField6; set { _optionalField6 = value; onPropertyChanged(nameof(OptionalField6)); } }
        public bool OptionalField7 { get => _optionalField7; set { _optionalField7 = value; onPropertyChanged(nameof(OptionalField7)); } }
        public bool OptionalField8 { get => _optionalField8; set { _optionalField8 = value; onPropertyChanged(nameof(OptionalField8)); } }
        public bool OptionalField9 { get => _optionalField9; set { _optionalField9 = value; onPropertyChanged(nameof(OptionalField9)); } }
        public bool OptionalField10 { get => _optionalField10; set { _optionalField10 = value; onPropertyChanged(nameof(OptionalField10)); } }
        public bool OptionalField11 { get => _optionalField11; set { _optionalField11 = value; onPropertyChanged(nameof(OptionalField11)); } }
        public bool OptionalField12 { get => _optionalField12; set { _optionalField12 = value; onPropertyChanged(nameof(OptionalField12)); } }
        public bool OptionalField13 { get => _optionalField13; set { _optionalField13 = value; onPropertyChanged(nameof(OptionalField13)); } }
        public bool OptionalField14 { get => _optionalField14; set { _optionalField14 = value; onPropertyChanged(nameof(OptionalField14)); } }
        public bool OptionalField15 { get => _optionalField15; set { _optionalField15 = value; onPropertyChanged(nameof(OptionalField15)); } }
        public bool OptionalField16 { get => _optionalField16; set { _optionalField16 = value; onPropertyChanged(nameof(OptionalField16)); } }
        public bool OptionalField17 { get => _optionalField17; set { _optionalField17 = value; onPropertyChanged(nameof(OptionalField17)); } }
        public bool OptionalField18 { get => _optionalField18; set { _optionalField18 = value; onPropertyChanged(nameof(OptionalField18)); } }
        public bool OptionalField19 { get => _optionalField19; set { _optionalField19 = value; onPropertyChanged(nameof(OptionalField19)); } }
        public bool OptionalField20 { get => _optionalField20; set { _optionalField20 = value; onPropertyChanged(nameof(OptionalField20)); } }

        /// <summary>
        /// Holds a count with change notification; nothing in this class reads or writes it apart
        /// from the property itself.
        /// </summary>
        public int NoOfFld { get => _noOfFld; set { _noOfFld = value; onPropertyChanged(nameof(NoOfFld)); } }

        /// <summary>
        /// Labels default to "Optional Field n" and can be renamed by the host; saveToDto does not
        /// store them.
        /// </summary>
        public string OptionalFieldName1 { get => _optionalFieldName1; set { _optionalFieldName1 = value; onPropertyChanged(nameof(OptionalFieldName1)); } }
        public string OptionalFieldName2 { get => _optionalFieldName2; set { _optionalFieldName2 = value; onPropertyChanged(nameof(OptionalFieldName2)); } }
        public string OptionalFieldName3 { get => _optionalFieldName3; set { _optionalFieldName3 = value; onPropertyChanged(nameof(OptionalFieldName3)); } }
        public string OptionalFieldName4 { get => _optionalFieldName4; set { _optionalFieldName4 = value; onPropertyChanged(nameof(OptionalFieldName4)); } }
        public string OptionalFieldName5 { get => _optionalFieldName5; set { _optionalFieldName5 = value; onPropertyChanged(nameof(OptionalFieldName5)); } }
        public string OptionalFieldName6 { get => _optionalFieldName6; set { _optionalFieldName6 = value; onPropertyChanged(nameof(OptionalFieldName6)); } }
        public string OptionalFieldName7 { get => _optionalFieldName7; set { _optionalFieldName7 = value; onPropertyChanged(nameof(OptionalFieldName7)); } }
        public string OptionalFieldName8 { get => _optionalFieldName8; set { _optionalFieldName8 = value; onPropertyChanged(nameof(OptionalFieldName8)); } }
        public string OptionalFieldName9 { get => _optionalFieldName9; set { _optionalFieldName9 = value; onPropertyChanged(nameof(OptionalFieldName9)); } }
        public string OptionalFieldName10 { get => _optionalFieldName10; set { _optionalFieldName10 = value; onPropertyChanged(nameof(OptionalFieldName10)); } }
        public string OptionalFieldName11 { get => _optionalFieldName11; set { _optionalFieldName11 = value; onPropertyChanged(nameof(OptionalFieldName11)); } }
        public string OptionalFieldName12 { get => _optionalFieldName12; set { _optionalFieldName12 = value; onPropertyChanged(nameof(OptionalFieldName12)); } }
        public string OptionalFieldName13 { get => _optionalFieldName13; set { _optionalFieldName13 = value; onPropertyChanged(nameof(OptionalFieldName13)); } }
        public string OptionalFieldName14 { get => _optionalFieldName14; set { _optionalFieldName14 = value; onPropertyChanged(nameof(OptionalFieldName14)); } }
        public string OptionalFieldName15 { get => _optionalFieldName15; set { _optionalFieldName15 = value; onPropertyChanged(nameof(OptionalFieldName15)); } }
        public string OptionalFieldName16 { get => _optionalFieldName16; set { _optionalFieldName16 = value; onPropertyChanged(nameof(OptionalFieldName16)); } }
        public string OptionalFieldName17 { get => _optionalFieldName17; set { _optionalFieldName17 = value; onPropertyChanged(nameof(OptionalFieldName17)); } }
        public string OptionalFieldName18 { get => _optionalFieldName18; set { _optionalFieldName18 = value; onPropertyChanged(nameof(OptionalFieldName18)); } }
        public string OptionalFieldName19 { get => _optionalFieldName19; set { _optionalFieldName19 = value; onPropertyChanged(nameof(OptionalFieldName19)); } }
        public string OptionalFieldName20 { get => _optionalFieldName20; set { _optionalFieldName20 = value; onPropertyChanged(nameof(OptionalFieldName20)); } }

        /// <summary>
        /// Visibility for each optional field row; the row stays collapsed until the host sets it.
        /// </summary>
        public Visibility OptionalFieldVisible1 { get => _optionalFieldVisible1; set { _optionalFieldVisible1 = value; onPropertyChanged(nameof(OptionalFieldVisible1)); } }
        public Visibility OptionalFieldVisible2 { get => _optionalFieldVisible2; set { _optionalFieldVisible2 = value; onPropertyChanged(nameof(OptionalFieldVisible2)); } }
        public Visibility OptionalFieldVisible3 { get => _optionalFieldVisible3; set { _optionalFieldVisible3 = value; onPropertyChanged(nameof(OptionalFieldVisible3)); } }
        public Visibility OptionalFieldVisible4 { get => _optionalFieldVisible4; set { _optionalFieldVisible4 = value; onPropertyChanged(nameof(OptionalFieldVisible4)); } }
        public Visibility OptionalFieldVisible5 { get => _optionalFieldVisible5; set { _optionalFieldVisible5 = value; onPropertyChanged(nameof(OptionalFieldVisible5)); } }
        public Visibility OptionalFieldVisible6 { get => _optionalFieldVisible6; set { _optionalFieldVisible6 = value; onPropertyChanged(nameof(OptionalFieldVisible6)); } }
        public Visibility OptionalFieldVisible7 { get => _optionalFieldVisible7; set { _optionalFieldVisible7 = value; onPropertyChanged(nameof(OptionalFieldVisible7)); } }
        public Visibility OptionalFieldVisible8 { get => _optionalFieldVisible8; set { _optionalFieldVisible8 = value; onPropertyChanged(nameof(OptionalFieldVisible8)); } }
        public Visibility OptionalFieldVisible9 { get => _optionalFieldVisible9; set { _optionalFieldVisible9 = value; onPropertyChanged(nameof(OptionalFieldVisible9)); } }
        public Visibility OptionalFieldVisible10 { get => _optionalFieldVisible10; set { _optionalFieldVisible10 = value; onPropertyChanged(nameof(OptionalFieldVisible10)); } }
        public Visibility OptionalFieldVisible11 { get => _optionalFieldVisible11; set { _optionalFieldVisible11 = value; onPropertyChanged(nameof(OptionalFieldVisible11)); } }
        public Visibility OptionalFieldVisible12 { get => _optionalFieldVisible12; set { _optionalFieldVisible12 = value; onPropertyChanged(nameof(OptionalFieldVisible12)); } }
        public Visibility OptionalFieldVisible13 { get => _optionalFieldVisible13; set { _optionalFieldVisible13 = value; onPropertyChanged(nameof(OptionalFieldVisible13)); } }
        public Visibility OptionalFieldVisible14 { get => _optionalFieldVisible14; set { _optionalFieldVisible14 = value; onPropertyChanged(nameof(OptionalFieldVisible14)); } }
        public Visibility OptionalFieldVisible15 { get => _optionalFieldVisible15; set { _optionalFieldVisible15 = value; onPropertyChanged(nameof(OptionalFieldVisible15)); } }
        public Visibility OptionalFieldVisible16 { get => _optionalFieldVisible16; set { _optionalFieldVisible16 = value; onPropertyChanged(nameof(OptionalFieldVisible16)); } }
        public Visibility OptionalFieldVisible17 { get => _optionalFieldVisible17; set { _optionalFieldVisible17 = value; onPropertyChanged(nameof(OptionalFieldVisible17)); } }
        public Visibility OptionalFieldVisible18 { get => _optionalFieldVisible18; set { _optionalFieldVisible18 = value; onPropertyChanged(nameof(OptionalFieldVisible18)); } }
        public Visibility OptionalFieldVisible19 { get => _optionalFieldVisible19; set { _optionalFieldVisible19 = value; onPropertyChanged(nameof(OptionalFieldVisible19)); } }
        public Visibility OptionalFieldVisible20 { get => _optionalFieldVisible20; set { _optionalFieldVisible20 = value; onPropertyChanged(nameof(OptionalFieldVisible20)); } }

        /// <summary>
        /// Transport print flags as bound to the checkboxes; they are loaded for every voucher type
        /// but saved only when IsTransportFieldsVisible is true.
        /// </summary>
        public bool GRRRNo { get => _grrrNo; set { _grrrNo = value; onPropertyChanged(nameof(GRRRNo)); } }
        public bool Transport { get => _transport; set { _transport = value; onPropertyChanged(nameof(Transport)); } }
        public bool VehicleNo { get => _vehicleNo; set { _vehicleNo = value; onPropertyChanged(nameof(VehicleNo)); } }
        public bool Station { get => _station; set { _station = value; onPropertyChanged(nameof(Station)); } }
        public bool EWayBillNo { get => _eWayBillNo; set { _eWayBillNo = value; onPropertyChanged(nameof(EWayBillNo)); } }

        /// <summary>
        /// Plain auto-properties with no change notification, so a bound view does not see later
        /// assignments; loadFromDto and saveToDto do not touch them.
        /// </summary>
        public bool OptionalField1Vch { get; set; }
        public bool OptionalField2Vch { get; set; }
        public bool OptionalField3Vch { get; set; }
        public bool OptionalField4Vch { get; set; }
        public bool OptionalField5Vch { get; set; }
        public bool OptionalField6Vch { get; set; }
        public bool OptionalField7Vch { get; set; }
        public bool OptionalField8Vch { get; set; }
        public bool OptionalField9Vch { get; set; }
        public bool OptionalField10Vch { get; set; }
        public bool OptionalField11Vch { get; set; }
        public bool OptionalField12Vch { get; set; }
        public bool OptionalField13Vch { get; set; }
        public bool OptionalField14Vch { get; set; }
        public bool OptionalField15Vch { get; set; }
        public bool OptionalField16Vch { get; set; }
        public bool OptionalField17Vch { get; set; }
        public bool OptionalField18Vch { get; set; }
        public bool OptionalField19Vch { get; set; }
        public bool OptionalField20Vch { get; set; }

        /// <summary>
        /// Same pattern as the Vch set: no notification, and not part of loading or saving.
        /// </summary>
        public bool OptionalField1Rep { get; set; }
        public bool OptionalField2Rep { get; set; }
        public bool OptionalField3Rep { get; set; }
        public bool OptionalField4Rep { get; set; }
        public bool OptionalField5Rep { get; set; }
        public bool OptionalField6Rep { get; set; }
        public bool OptionalField7Rep { get; set; }
        public bool OptionalField8Rep { get; set; }
        public bool OptionalField9Rep { get; set; }
        public bool OptionalField10Rep { get; set; }
        public bool OptionalField11Rep { get; set; }
        public bool OptionalField12Rep { get; set; }
        public bool OptionalField13Rep { get; set; }
        public bool OptionalField14Rep { get; set; }
        public bool OptionalField15Rep { get; set; }
        public bool OptionalField16Rep { get; set; }
        public bool OptionalField17Rep { get; set; }
        public bool OptionalField18Rep { get; set; }
        public bool OptionalField19Rep { get; set; }
        public bool OptionalField20Rep { get; set; }

        /// <summary>
        /// Transport counterparts of the Vch set, also without notification and outside loading and
        /// saving.
        /// </summary>
        public bool GRRRNoVch { get; set; }
        public bool TransportVch { get; set; }
        public bool VehicleNoVch { get; set; }
        public bool StationVch { get; set; }
        public bool EWayBillNoVch { get; set; }

        /// <summary>
        /// Transport counterparts of the Rep set, with the same behaviour.
        /// </summary>
        public bool GRRRNoRep { get; set; }
        public bool TransportRep { get; set; }
        public bool VehicleNoRep { get; set; }
        public bool StationRep { get; set; }
        public bool EWayBillNoRep { get; set; }

        /// <summary>
        /// Returning null reports no error for the object as a whole; validation is per property
        /// through the indexer.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Only PrintFieldsToBeShown is validated, and the message appears only for null or blank
        /// text. The constructor always sets a value, so only a later binding write can trigger it.
        /// </summary>
        public string this[string columnName] =>
            columnName == nameof(PrintFieldsToBeShown) && string.IsNullOrWhiteSpace(PrintFieldsToBeShown)
                ? "Please select a print field option."
                : null;

        /// <summary>
        /// Bound save button; runs saveExecute, which saves into the DTO, calls the persist
        /// callback and then raises BackRequested.
        /// </summary>
        public ICommand SaveCommand { get; set; }
    }
}
