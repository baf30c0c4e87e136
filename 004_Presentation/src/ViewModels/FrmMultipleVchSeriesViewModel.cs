/*
 * Backs a screen that creates voucher series for several voucher types in one run. The constructor
 * fills the voucher-type checklist and the list of distinct existing series names, then wires Save
 * and Back. Save first runs the popup-based checks in CanBeSaved. It then sets IsSaving, asks the
 * view to start a progress display, and queues performSave on the dispatcher. performSave packs
 * the form fields and the selected voucher types into one DTO and hands it to
 * VchSeriesConfigService together with an overwrite/skip/cancel callback. Its finally blocks
 * always clear the busy flags and signal progress completion.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Microsoft.Web.WebView2.Wpf;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmMultipleVchSeriesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BackRequested;
        public event EventHandler SaveSuccessful;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> SeriesNameList { get; set; } = new ObservableCollection<string>();

        public FrmMultipleVchSeriesViewModel()
        {
            // VoucherTypeList is created here, so this call must stay before anything that
            // iterates it, such as the SelectAll setter or a binding read.
            initializeVoucherTypeList();
            loadSeriesNameList();

            SaveCommand = new RelayCommand(_ => save());

            // The top bar holds a single entry; of its commands only Back is wired, and it raises
            // BackRequested for the hosting view to handle.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Create Multiple Series",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }

        private void backCmdExecute(object obj)
        {
            BackRequested?.Invoke(this, EventArgs.Empty);
        }   
        protected void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set true in save before the work is queued, and cleared only in performSave's outer
        /// finally, so it covers the whole run, including any dialogs.
        /// </summary>
        private bool _isSaving;
        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; onPropertyChanged(nameof(IsSaving)); }
        }

        /// <summary>
        /// The view subscribes to these to drive a progress indicator; Start always receives the
        /// fixed 10-second estimate set in save.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        public ObservableCollection<VoucherTypeItem> VoucherTypeList { get; set; }

        /// <summary>
        /// Each item keeps the full display name and starts unselected. The name is mapped to a
        /// constant here only to leave out production, and mapped again by getVchTypeConstant at
        /// save time.
        /// </summary>
        private void initializeVoucherTypeList()
        {
            VoucherTypeList = new ObservableCollection<VoucherTypeItem>();

            var allVoucherTypes = CommonFnc.getAllVoucherTypesList(true);
            foreach (var voucherTypeStr in allVoucherTypes)
            {
                var vchType = CommonFnc.fullName2VchType(voucherTypeStr);
                if (vchType == VoucherConstants.PRODUCTION)
                    continue;

                VoucherTypeList.Add(new VoucherTypeItem
                {
                    voucherType = voucherTypeStr,
                    isSelected = false
                });
            }
        }
        /// <summary>
        /// Clears the list first, so calling it again rebuilds rather than appends. The Contains
        /// check means a name shared by several series appears once, and blank names are dropped.
        /// </summary>
        private void loadSeriesNameList()
        {
            SeriesNameList.Clear();
            var masterService = new MasterService();
            var series = masterService.loadAllVchSeries(true, 0); // load all series
            foreach (var s in series)
            {
                if (!string.IsNullOrWhiteSpace(s.SeriesName) && !SeriesNameList.Contains(s.SeriesName))
                    SeriesNameList.Add(s.SeriesName);
            }
        }

        private bool _selectAll = false;
        /// <summary>
        /// The flag only flows downward: setting it selects or clears every item, while toggling a
        /// single item leaves SelectAll unchanged.
        /// </summary>
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                _selectAll = value;
                onPropertyChanged(nameof(SelectAll));

                // Also toggle all children
                setAllVoucherTypesSelected(value);
            }
        }
        private void setAllVoucherTypesSelected(bool selected)
        {
            foreach (var item in VoucherTypeList)
                item.isSelected = selected;
        }
        private string _specifySeriesGroupName;
        public string SpecifySeriesGroupName
        {
            get => _specifySeriesGroupName;
            set { _specifySeriesGroupName = value; onPropertyChanged(nameof(SpecifySeriesGroupName)); }
        }
        private bool _groupAllSeries;
        public bool GroupAllSeries
        {
            get => _groupAllSeries;
            set { _groupAllSeries = value; onPropertyChanged(nameof(GroupAllSeries)); }

        }

        private bool _copyConfigFromExisting;
        public bool CopyConfigFromExisting
        {
            get => _copyConfigFromExisting;
            set { _copyConfigFromExisting = value; onPropertyChanged(nameof(CopyConfigFromExisting)); }
        }
        private string _specifySeriesName;
        public string SpecifySeriesName
        {
            get => _specifySeriesName;
            set { _specifySeriesName = value; onPropertyChanged(nameof(SpecifySeriesName)); }
        }

        private string _retailPrefix;
        public string RetailPrefix
        {
            get => _retailPrefix;
            set { _retailPrefix = value; onPropertyChanged(nameof(RetailPrefix)); }
        }

        private string _retailSuffix;
        public string RetailSuffix
        {
            get => _retailSuffix;
            set { _retailSuffix = value; onPropertyChanged(nameof(RetailSuffix)); }
        }

        private string _taxPrefix;
        public string TaxPrefix
        {
            get => _taxPrefix;
            set { _taxPrefix = value; onPropertyChanged(nameof(TaxPrefix)); }
        }

        private string _taxSuffix;
        public string TaxSuffix
        {
            get => _taxSuffix;
            set { _taxSuffix = value; onPropertyChanged(nameof(TaxSuffix)); }
        }

        private bool _specifySeparateNumericSeries;
        public bool SpecifySeparateNumericSeries
        {
            get => _specifySeparateNumericSeries;
            set { _specifySeparateNumericSeries = value; onPropertyChanged(nameof(SpecifySeparateNumericSeries)); }
        }

        private bool _isWorking;
        public bool IsWorking
        {
            get => _isWorking;
            set { _isWorking = value; onPropertyChanged(nameof(IsWorking)); }
        }

        private bool _entryDone;
        public bool EntryDone
        {
            get => _entryDone;
            set { _entryDone = value; onPropertyChanged(nameof(EntryDone)); }
        }

        /// <summary>
        /// For IDataErrorInfo, a null Error means no object-level message. The indexer reports a
        /// message only for SpecifySeriesGroupName when it is blank, and null for every other
        /// column, so only that field shows a binding error.
        /// </summary>
        public string Error => null;
        public string this[string columnName] {
            get { 
                string error = null;
                if (columnName == nameof(SpecifySeriesGroupName))
                    if(string.IsNullOrWhiteSpace(SpecifySeriesGroupName))
                        error = "Please specify a Series/Group Name.";
                return error; 
            }
        }
        // ---- Commands ----
        public ICommand SaveCommand { get;  }

        private bool validate(out string error)
        {
            error = "";
            if (!VoucherTypeList.Any(v => v.isSelected))
            {
                error = "Please select at least one voucher type.";
                return false;
            }
            if (string.IsNullOrWhiteSpace(SpecifySeriesGroupName))
            {
                error = "Please specify a Series/Group Name.";
                return false;
            }
            if (CopyConfigFromExisting && string.IsNullOrWhiteSpace(SpecifySeriesName))
            {
                error = "Please specify a Series Name to copy config from.";
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns without side effects when validation fails. Otherwise the work is queued at
        /// Background priority, which ranks below rendering, so the IsSaving change and the
        /// progress start can be drawn before performSave runs on the UI thread.
        /// </summary>
        private void save()
        {
            if (!CanBeSaved())
                return;

            IsSaving = true;

            // --- Safe default duration ---
            var estimatedTime = TimeSpan.FromSeconds(10);

            StartProgressRequested?.Invoke(estimatedTime);

            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(performSave));
        }


        /// <summary>
        /// Uses the same mapping as initializeVoucherTypeList, so the stored display names
        /// round-trip to constants.
        /// </summary>
        private int getVchTypeConstant(string vchTypeStr)
        {
            return CommonFnc.fullName2VchType(vchTypeStr);
            
        }
        /// <summary>
        /// The checks run in order and stop at the first failure, which shows its own popup. The
        /// copy-source check compares with ==, which is case-sensitive, before the blank test. If
        /// both names are null, they count as equal, so the "cannot be same" message wins.
        /// </summary>
        private bool CanBeSaved()
        {
            if (!VoucherTypeList.Any(v => v.isSelected))
            {
                PopupService.Instance.FieldInvalidMsg("At least one Voucher Type should be selected for Series Creation.", "Validation Error");
                return false;
            }
            if (CopyConfigFromExisting)
            {
                if (SpecifySeriesGroupName == SpecifySeriesName)
                {
                    PopupService.Instance.FieldInvalidMsg("Series to be created and Series from which the configuration is to be copied cannot be same."
                                                            , "Validation Error");
                    return false;
                }
                if (string.IsNullOrWhiteSpace(SpecifySeriesName))
                {
                    PopupService.Instance.FieldInvalidMsg("Please mention Series from which configuration to be copied."
                                                            , "Validation Error");
                    return false;
                }
            }

            // The blank group-name check sits after the copy checks, so with copying enabled a
            // blank group name may be reported by the equality check first.
            if (string.IsNullOrWhiteSpace(SpecifySeriesGroupName))
            {
                PopupService.Instance.FieldInvalidMsg("Series name can not be blank.", "Validation Error");
                return false;
            }

            // These limits apply only when separate numeric series are requested; otherwise this
            // method checks no length.
            if (SpecifySeparateNumericSeries)
            {
                // Prefix and suffix are compared ignoring case, and both pairs must match to be
                // rejected. For example, retail "R"/"A" and tax "r"/"B" pass because the suffixes
                // differ.
                if (string.Compare(RetailPrefix, TaxPrefix, true) == 0 && 
                    string.Compare(RetailSuffix, TaxSuffix, true) == 0)
                {
                    PopupService.Instance.FieldInvalidMsg("Prefix and Suffix can not be same for the Retail and Tax Invoice.", "Validation Error");
                    return false;
                }
                // The lengths are summed after trimming. For example, prefix "R" (1), group
                // "SALES24" (7) and suffix "/A" (2) total 10 and pass; prefix "RT" makes 11 and
                // fails.
                if(TrimStr(RetailPrefix).Length + TrimStr(SpecifySeriesGroupName).Length + TrimStr(RetailSuffix).Length > 10)
                {
                    PopupService.Instance.FieldInvalidMsg("Series Name can not be more than 10 characters.", "Validation Error");
                    return false;
                }
                if (TrimStr(TaxPrefix).Length + TrimStr(SpecifySeriesGroupName).Length + TrimStr(TaxSuffix).Length > 10)
                {
                    PopupService.Instance.FieldInvalidMsg("Series Name can not be more than 10 characters.", "Validation Error");
                    return false;
                }

            }

            return true;
        }
        /// <summary>
        /// Maps null to an empty string, so an unset prefix or suffix counts as length 0 instead of
        /// throwing.
        /// </summary>
        string TrimStr(string str) => (str ?? "").Trim();

        /// <summary>
        /// The two try levels split the cleanup. The inner finally clears IsWorking after the
        /// service call and its popups. The outer finally clears IsSaving and raises
        /// CompleteProgressRequested even if the error popup in the catch throws.
        /// </summary>
        private void performSave()
        {
            try
            {
                IsWorking = true;
                try
                {                
                    VchSeriesMultipleCreationDTO newCreationData = new VchSeriesMultipleCreationDTO()
                    {
                        SeriesGroupName = SpecifySeriesGroupName,
                        CreateVchSeriesGroup = GroupAllSeries,
                        SeparateNumericSeries = SpecifySeparateNumericSeries,
                        RetailPrefix = RetailPrefix,
                        RetailSuffix = RetailSuffix,
                        TaxPrefix = TaxPrefix,
                        TaxSuffix = TaxSuffix,
                        CopyFromSeries = SpecifySeriesName
                    };
                    foreach (var item in VoucherTypeList.Where(v => v.isSelected))
                    {
                        int vchTypeInt = getVchTypeConstant(item.voucherType);
                        // A voucher type whose mapped value is 0 is not added to VchTypes.
                        if (vchTypeInt != 0) 
                            newCreationData.VchTypes.Add(vchTypeInt);
                    }
                    VchSeriesConfigService vchSeriesService = new VchSeriesConfigService();
                    string err = "", sucessMsg = "";
                    // The service calls this for each conflict it reports. Because performSave
                    // runs on the UI thread, the synchronous three-button dialog blocks until the
                    // user answers.
                    Func<string, string, (bool ok, bool shouldOverwrite)> confirmCallback = (msg, title) =>
                    {
                        int result = PopupService.Instance.ShowMessage3WithResultSync(MessageBoxType.Attention,
                            title, msg, "Overwrite", "Skip", "Cancel");

                        // Only a result of 1 (the Overwrite button) counts as Overwrite, so a
                        // dialog dismissed without a choice cancels rather than overwrites; only
                        // 2 skips and any other value (3 is Cancel) cancels the whole run. The
                        // first tuple item tells the service whether to continue, the second
                        // whether to overwrite the existing series.
                        if (result == 1) return (true, true);                  // Overwrite
                        if (result == 2) return (true, false);                 // Skip
                        return (false, false);                                 // Cancel
                    };

                    // On success, err and sucessMsg are filled through ref. On failure, nothing is
                    // shown when err stays empty.
                    if (vchSeriesService.SaveSeriesForMultipleVouchers(newCreationData, confirmCallback, ref err, ref sucessMsg))
                    {
                        // EntryDone is set on any successful return, but SaveSuccessful fires only
                        // through the success popup's callback, and only when a success message
                        // came back.
                        EntryDone = true;
                        if (!string.IsNullOrEmpty(sucessMsg))
                            PopupService.Instance.ShowSuccess("Status", sucessMsg, () =>
                            {
                                // 🔄 Notify the UC that save is done
                                SaveSuccessful?.Invoke(this, EventArgs.Empty);
                            });
                    }
                    else
                    {
                        if(!string.IsNullOrEmpty(err))
                            PopupService.Instance.ShowError("Error", "Failed to create series: " + err, null);
                    }

                }
                catch (Exception ex)
                {
                    // Any exception from building the DTO, the service or the dialogs ends up
                    // here. Only its Message text is shown.
                    PopupService.Instance.ShowError("Error", "Failed to Save: " + ex.Message, null);
                }
                finally
                {
                    IsWorking = false;
                }
            }
             finally
            {
                IsSaving = false;
                CompleteProgressRequested?.Invoke();
            }
        }
        
        void raiseSaveSuccessful() => SaveSuccessful?.Invoke(this, EventArgs.Empty);

    }
}
