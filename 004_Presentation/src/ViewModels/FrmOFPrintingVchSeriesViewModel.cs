/*
 * Shows which optional fields of one voucher series are printed in documents, vouchers and
 * reports, and writes the ticks back. LoadVars sets the voucher type and series captions, resolves
 * IVchSeriesConfigRepository from ServiceRegistry and loads the series' VchConfigDTO through
 * VchConfigService. loadFieldsFromDTO turns that DTO into OptionalFieldPrintingConfig rows: slots
 * 1 to 20 for named optional fields and 21 to 25 for transport details. Save copies the row flags
 * back into the same DTO by slot number, validates and saves it, then raises SaveCompleted. Save
 * stays disabled until LoadVars has loaded a configuration that yields at least one row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Controller.Services;
using Presentation.Helpers;
using Presentation.Commands;
using Presentation.Services;
namespace Presentation.ViewModels
{
    public class FrmOFPrintingVchSeriesViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Both captions are checked by the IDataErrorInfo indexer, and an empty or blank value is
        /// reported as required.
        /// </summary>
        private string vchTypeDisplay;
        private string seriesDisplay;
        private ObservableCollection<OptionalFieldPrintingConfig> optionalFieldPrintingConfigs;
        private int numberOfOptionalFields;
        /// <summary>
        /// Configuration loaded by LoadVars; populateDTO writes into this same object, so it holds
        /// the edited flags even when a save then fails.
        /// </summary>
        private VchConfigDTO _currentConfig;
        private int _vchType;
        private long _vsCode;

        /// <summary>
        /// Raised only after the service reports a successful save; each failure shows a popup
        /// instead.
        /// </summary>
        public event EventHandler SaveCompleted;
        public FrmOFPrintingVchSeriesViewModel()
        {
            initializeCommands();

            // Must be set before TopMenu is built, because the menu entry copies TitleText once.
            // TitleText raises no change notification, so later changes reach neither the menu nor
            // bindings.
            TitleText = "Optional Field Printing Configuration";

            // Initialize TopMenu for proper back navigation
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = Presentation.Helpers.ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExecute)
                }
            };
        }
        public string VchTypeDisplay
        {
            get => vchTypeDisplay;
            set
            {
                // Setters here raise PropertyChanged only when the value actually changes.
                if (vchTypeDisplay != value)
                {
                    vchTypeDisplay = value;
                    onPropertyChanged(nameof(VchTypeDisplay));
                }
            }
        }
        public string SeriesDisplay
        {
            get => seriesDisplay;
            set
            {
                if (seriesDisplay != value)
                {
                    seriesDisplay = value;
                    onPropertyChanged(nameof(SeriesDisplay));
                }
            }
        }
        public ObservableCollection<OptionalFieldPrintingConfig> OptionalFieldPrintingConfigs
        {
            get => optionalFieldPrintingConfigs;
            set
            {
                if (optionalFieldPrintingConfigs != value)
                {
                    optionalFieldPrintingConfigs = value;
                    onPropertyChanged(nameof(OptionalFieldPrintingConfigs));
                }
            }
        }
        public int NumberOfOptionalFields
        {
            get => numberOfOptionalFields;
            set
            {
                if (numberOfOptionalFields != value)
                {
                    numberOfOptionalFields = value;
                    onPropertyChanged(nameof(NumberOfOptionalFields));
                }
            }
        }
        public string TitleText { get; set; } = "";
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand SaveCommand { get; private set; }
        private void initializeCommands()
        {
            // canExecuteSave keeps Save disabled until a configuration is loaded and at least one
            // row exists.
            SaveCommand = new RelayCommand(executeSave, canExecuteSave);
        }
        private void backCmdExecute(object obj)
        {
           // The work is queued at Background priority, so it runs after pending input and layout
           // work on the UI thread.
           System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
           {
               // The parameter must be an element inside the page or window; any other parameter,
               // including null, does nothing.
               if (obj is DependencyObject d)
               {
                   // Frame navigation is tried first, and the hosting window is closed only when
                   // there is no page to go back to.
                   var nav = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                   if (nav != null && nav.CanGoBack)
                   {
                       nav.GoBack();
                       return;
                   }
                   var win = System.Windows.Window.GetWindow(d);
                   win?.Close();
               }
               // else do nothing (no default navigation)
           }, System.Windows.Threading.DispatcherPriority.Background); // queued after UI settles
        }
        private bool canExecuteSave(object parameter)
        {
            return OptionalFieldPrintingConfigs != null &&
                   OptionalFieldPrintingConfigs.Any() &&
                   _currentConfig != null;
        }
        private void executeSave(object parameter)
        {
            // Flags are copied into _currentConfig before the repository is resolved, so the DTO
            // holds the edits even if that lookup fails.
            if (_currentConfig == null) return;
            // Populate DTO from UI
            populateDTO();
            // Save
            var repository = ServiceRegistry.Resolve<IVchSeriesConfigRepository>();
            if (repository == null)
            {
                PopupService.Instance.ShowError("Error", "Could not resolve repository.");
                return;
            }
            var service = new VchConfigService(repository);
            service.SetState(_currentConfig); // Ensure state logic applies
            // errMsg from CanBeSaved seeds saveMsg, which Save receives by ref; the failure popup
            // shows whatever text Save leaves in it.
            if (service.CanBeSaved(_currentConfig, out var errMsg))
            {
                // Save
                string saveMsg = errMsg;
                if (service.Save(_currentConfig, ref saveMsg))
                {
                    SaveCompleted?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    PopupService.Instance.ShowError("Could Not Save", $"Could not save. {saveMsg}");
                }
            }
            else
            {
                PopupService.Instance.FieldInvalidMsg(errMsg, "Can Not Save");
            }
        }
        /// <summary>
        /// Captions are set first, so they show even if the repository cannot be resolved or the
        /// load fails. When usedForStdDocPrinting is true nothing is loaded, _currentConfig keeps
        /// its earlier value and no rows are built, so on a new instance Save stays disabled.
        /// </summary>
        public void LoadVars(int vchType, long p_VsCode, bool usedForStdDocPrinting)
        {
            _vchType = vchType;
            _vsCode = p_VsCode;
            // Set Voucher Type Display
            VchTypeDisplay = CommonFnc.vchType2FullName(vchType, p_VsCode, false);
            // Set Series Display
            var mastService = new MasterService();
            // The series caption is derived from the master name looked up by p_VsCode.
            var seriesName = mastService.MasterCode2Name(p_VsCode);
            SeriesDisplay = MasterHelper.MasterName2Series(seriesName);
            // Resolve Repo & Service
            var repository = ServiceRegistry.Resolve<IVchSeriesConfigRepository>();
            if (repository == null)
            {
                PopupService.Instance.ShowError("Error", "Could not load configuration service.");
                return;
            }
            var service = new VchConfigService(repository);
            if (!usedForStdDocPrinting)
            {
                // Load
                var config = service.Load(p_VsCode);
                // On a null result, _currentConfig and the rows keep their earlier values and only
                // an error popup appears.
                if (config != null)
                {
                    _currentConfig = config;
                    loadFieldsFromDTO(config);
                }
                else
                {
                    PopupService.Instance.ShowError("Load Failed", "Could not load");
                }
            }
        }
        private void loadFieldsFromDTO(VchConfigDTO dto)
        {
            if (dto == null) return;
            // NoOfFld is stored as is, but rows are built by scanning all 20 slots regardless of
            // it.
            numberOfOptionalFields = dto.NoOfFld;
            var fields = new ObservableCollection<OptionalFieldPrintingConfig>();
            // Optional Fields 1-20
            for (int i = 0; i < 20; i++)
            {
                // A slot becomes a row only if OfDet has an entry at that index with a non-empty
                // FieldName. FieldNumber keeps the slot number, so named slots 1 and 3 give rows
                // numbered 1 and 3, not 1 and 2.
                if (dto.OfDet != null && dto.OfDet.Count > i && !string.IsNullOrEmpty(dto.OfDet[i]?.FieldName // Show if field name is configured (not just description)
                    ))
                {
                    // A missing or too-short print list reads as false for that slot instead of
                    // failing.
                    var field = new OptionalFieldPrintingConfig
                    {
                        FieldNumber = i + 1,
                        FieldName = dto.OfDet[i].FieldName,
                        PrintInDocuments = dto.PrintInDoc != null && dto.PrintInDoc.Count > i && dto.PrintInDoc[i],
                        PrintInVouchers = dto.PrintInVch != null && dto.PrintInVch.Count > i && dto.PrintInVch[i],
                        PrintInReports = dto.PrintInRep != null && dto.PrintInRep.Count > i && dto.PrintInRep[i]
                    };
                    fields.Add(field);
                }
            }
            // Transport Details 21-25
            if (dto.TransportDetails)
            {
                // Transport rows use fixed captions, and their flags come from the Td lists at
                // index FieldNumber minus 21; for example, Vehicle No. (23) reads index 2.
                fields.Add(new OptionalFieldPrintingConfig
                {
                    FieldNumber = 21,
                    FieldName = "GR/RR No.",
                    PrintInDocuments = dto.TdPrintInDoc != null && dto.TdPrintInDoc.Count > 0 && dto.TdPrintInDoc[0],
                    PrintInVouchers = dto.TdPrintInVch != null && dto.TdPrintInVch.Count > 0 && dto.TdPrintInVch[0],
                    PrintInReports = dto.TdPrintInRep != null && dto.TdPrintInRep.Count > 0 && dto.TdPrintInRep[0]
                });
                fields.Add(new OptionalFieldPrintingConfig
                {
                    FieldNumber = 22,
                    FieldName = "Transport",
                    PrintInDocuments = dto.TdPrintInDoc != null && dto.TdPrintInDoc.Count > 1 && dto.TdPrintInDoc[1],
                    PrintInVouchers = dto.TdPrintInVch != null && dto.TdPrintInVch.Count > 1 && dto.TdPrintInVch[1],
                    PrintInReports = dto.TdPrintInRep != null && dto.TdPrintInRep.Count > 1 && dto.TdPrintInRep[1]
                });
                fields.Add(new OptionalFieldPrintingConfig
                {
                    FieldNumber = 23,
                    FieldName = "Vehicle No.",
                    PrintInDocuments = dto.TdPrintInDoc != null && dto.TdPrintInDoc.Count > 2 && dto.TdPrintInDoc[2],
                    PrintInVouchers = dto.TdPrintInVch != null && dto.TdPrintInVch.Count > 2 && dto.TdPrintInVch[2],
                    PrintInReports = dto.TdPrintInRep != null && dto.TdPrintInRep.Count > 2 && dto.TdPrintInRep[2]
                });
                fields.Add(new OptionalFieldPrintingConfig
                {
                    FieldNumber = 24,
                    FieldName = "Station",
                    PrintInDocuments = dto.TdPrintInDoc != null && dto.TdPrintInDoc.Count > 3 && dto.TdPrintInDoc[3],
                    PrintInVouchers = dto.TdPrintInVch != null && dto.TdPrintInVch.Count > 3 && dto.TdPrintInVch[3],
                    PrintInReports = dto.TdPrintInRep != null && dto.TdPrintInRep.Count > 3 && dto.TdPrintInRep[3]
                });
                // E-Way Bill No. (25) appears only when both the GST India and e-way bill company
                // settings are on. Otherwise its stored flags are not shown and stay untouched on
                // save.
                if (CompSettings.ApplicableGSTIndia && CompSettings.EWayBillReqd)
                {
                    fields.Add(new OptionalFieldPrintingConfig
                    {
                        FieldNumber = 25,
                        FieldName = "E-Way Bill No.",
                        PrintInDocuments = dto.TdPrintInDoc != null && dto.TdPrintInDoc.Count > 4 && dto.TdPrintInDoc[4],
                        PrintInVouchers = dto.TdPrintInVch != null && dto.TdPrintInVch.Count > 4 && dto.TdPrintInVch[4],
                        PrintInReports = dto.TdPrintInRep != null && dto.TdPrintInRep.Count > 4 && dto.TdPrintInRep[4]
                    });
                }
            }
            // Assigned once through the property, so bindings get a single change notification for
            // the whole list.
            OptionalFieldPrintingConfigs = fields;
        }
        private void populateDTO()
        {
            if (_currentConfig == null) return;
            // Pads each existing list with false so every index used below exists: 20 entries for
            // optional fields and 5 for transport details.
            ensureListSize(_currentConfig.PrintInDoc, 20);
            ensureListSize(_currentConfig.PrintInVch, 20);
            ensureListSize(_currentConfig.PrintInRep, 20);
            ensureListSize(_currentConfig.TdPrintInDoc, 5);
            ensureListSize(_currentConfig.TdPrintInVch, 5);
            ensureListSize(_currentConfig.TdPrintInRep, 5);
            // Only slots that have a row are written, so flags for unnamed or hidden slots keep
            // their loaded values. For example, row 7 writes index 6 of the optional lists and row
            // 24 writes index 3 of the transport lists; numbers outside 1 to 25 are ignored.
            foreach (var item in OptionalFieldPrintingConfigs)
            {
                if (item.FieldNumber >= 1 && item.FieldNumber <= 20)
                {
                    int idx = item.FieldNumber - 1;
                    _currentConfig.PrintInDoc[idx] = item.PrintInDocuments;
                    _currentConfig.PrintInVch[idx] = item.PrintInVouchers;
                    _currentConfig.PrintInRep[idx] = item.PrintInReports;
                }
                else if (item.FieldNumber >= 21 && item.FieldNumber <= 25)
                {
                    int idx = item.FieldNumber - 21;
                    _currentConfig.TdPrintInDoc[idx] = item.PrintInDocuments;
                    _currentConfig.TdPrintInVch[idx] = item.PrintInVouchers;
                    _currentConfig.TdPrintInRep[idx] = item.PrintInReports;
                }
            }
        }
        private void ensureListSize(List<bool> list, int size)
        {
            // Only grows a list: longer lists keep their extra items, and a null list is left
            // null.
            if (list == null) return;
            while (list.Count < size) list.Add(false);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// There is no object-level error; validation is done per property through the indexer.
        /// </summary>
        public string Error => null;
        public string this[string columnName]
        {
            get
            {
                string result = null; // Default means “no error”
                // Only the two caption properties are validated; any other name returns null,
                // which means valid.
                switch (columnName)
                {
                    case nameof(VchTypeDisplay):
                        if (string.IsNullOrWhiteSpace(VchTypeDisplay))
                        {
                            result = "Vch Type is required.";
                        }
                        break;
                    case nameof(SeriesDisplay):
                        if (string.IsNullOrWhiteSpace(SeriesDisplay))
                        {
                            result = "Series is required.";
                        }
                        break;
                }
                return result;
            }
        }
    }
    /// <summary>
    /// One grid row holds a slot number (1 to 20 for an optional field, 21 to 25 for a transport
    /// detail), its caption and the three print flags that populateDTO maps back into the DTO.
    /// </summary>
    public class OptionalFieldPrintingConfig : INotifyPropertyChanged
    {
        private string fieldName;
        private int fieldNumber;
        private bool printInDocuments;
        private bool printInVouchers;
        private bool printInReports;
        public string FieldName
        {
            get => fieldName;
            set
            {
                // Each setter in this class notifies only on a real change, so re-setting the same
                // value raises nothing.
                if (fieldName != value)
                {
                    fieldName = value;
                    onPropertyChanged(nameof(FieldName));
                }
            }
        }
        public int FieldNumber
        {
            get => fieldNumber;
            set
            {
                if (fieldNumber != value)
                {
                    fieldNumber = value;
                    onPropertyChanged(nameof(FieldNumber));
                }
            }
        }
        public bool PrintInDocuments
        {
            get => printInDocuments;
            set
            {
                if (printInDocuments != value)
                {
                    printInDocuments = value;
                    onPropertyChanged(nameof(PrintInDocuments));
                }
            }
        }
        public bool PrintInVouchers
        {
            get => printInVouchers;
            set
            {
                if (printInVouchers != value)
                {
                    printInVouchers = value;
                    onPropertyChanged(nameof(PrintInVouchers));
                }
            }
        }
        public bool PrintInReports
        {
            get => printInReports;
            set
            {
                if (printInReports != value)
                {
                    printInReports = value;
                    onPropertyChanged(nameof(PrintInReports));
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
