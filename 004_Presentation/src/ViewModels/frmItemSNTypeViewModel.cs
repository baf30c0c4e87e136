/*
 * Edits whether an item's serial or batch numbers are manual or automatic, plus, for serial
 * numbers, its purchase, sale and installation warranty periods. SetItemDTO loads one item,
 * picking the serial or batch fields by its usedForBatch flag and capturing the original type,
 * structure and frequency. The OK command validates, writes the values back into that same DTO,
 * compares them with the originals to offer renumbering through MasterService, and then raises
 * RequestClose. Derived Show* properties drive visibility and are re-announced by hand when the
 * values they read change. Events ask the view to reset structure configuration, to close, or to
 * reload after renumbering.
 */
using Controller.DTOs;
using Controller.Services;
using Microsoft.VisualBasic.Devices;
using Presentation.Commands;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class frmItemSNTypeViewModel : INotifyPropertyChanged
    {
        // Store hidden fields
        private Controller.DTOs.ItemDTO _itemDto = null;
        /// <summary>
        /// True only inside SetItemDTO. It stops the NumberingType setter from loading the
        /// structure list on each assignment; SetItemDTO loads the list once at the end instead.
        /// </summary>
        private bool _isLoading = false;

        // Track original values for renumbering detection
        private short _originalItemSrNoType;
        /// <summary>
        /// Set only by SetItemDTO, where type 2 means automatic and 1 manual.
        /// checkIfNumberingConfigChanged compares these with the DTO after UpdateItemDTO has
        /// overwritten it, so they must not be refreshed in between.
        /// </summary>
        private short _originalItemBatchNoType;
        /// <summary>
        /// The structure and frequency hold either the serial or the batch values, depending on the
        /// usedForBatch flag passed to SetItemDTO.
        /// </summary>
        private string _originalStructureName;
        private int _originalFrequency;

        // Popup mode properties
        private bool _isPopupMode;
        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => setProperty(ref _isPopupMode, value);
        }

        // Dialog result - true if user clicked OK, false if cancelled
        private bool _isConfirmed;
        /// <summary>
        /// Set to true only by ok, just before RequestClose. A close by any other route leaves it
        /// at its previous value.
        /// </summary>
        public bool IsConfirmed
        {
            get => _isConfirmed;
            set => setProperty(ref _isConfirmed, value);
        }

        // Close event for popup - View subscribes to this
        public event EventHandler RequestClose;
        
        // Event to request clearing Item Configs collection (Configure button)
        public event EventHandler RequestConfigureStructure;
        
        // Event that is raised when Serial Numbers were renumbered (for parent to reload)
        public event EventHandler SerialNumbersRenumbered;

        // Popup state property
        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => setProperty(ref _isPopupOpen, value);
        }
        
        // Close popup method
        public void ClosePopup() => IsPopupOpen = false;


        // Form fields
        private bool _usedForBatchAutoNum;
        public bool UsedForBatchAutoNum
        {
            get => _usedForBatchAutoNum;
            set
            {
                // setProperty returns false when the value is unchanged, so the title and the
                // dependent visibility notifications fire only on a real change.
                if (setProperty(ref _usedForBatchAutoNum, value))
                {
                    updateTitle(); // Update title when mode changes
                    onPropertyChanged(nameof(ShowWarrantySection));
                    onPropertyChanged(nameof(ShowRegenerateAutoNo));
                    onPropertyChanged(nameof(ShowStartingAutoNumber));
                }
            }
        }

        // Whether Automatic mode is selected
        public bool IsAutomaticMode => NumberingType == "Automatic";

        // Whether to show the Warranty section
        // Only show if NOT used for batch auto num AND MaintainItemSNWarrantyAlso setting is enabled
        public bool ShowWarrantySection => !UsedForBatchAutoNum && Controller.Constants.CompSettings.MaintainItemSNWarrantyAlso;
        
        // Whether Install/Repair tracking fields should be enabled by default
        // Enabled only when MaintainItemSNInstallationDet setting is enabled
        public bool IsInstallWarrantyEnabled => Controller.Constants.CompSettings.MaintainItemSNInstallationDet;

        // Whether to show the Regenerate Auto Numbers checkbox
        // Only show in Edit mode (InputMode = 2), Automatic mode, and for Serial Numbers (not Batch)
        public bool ShowRegenerateAutoNo => !UsedForBatchAutoNum && IsAutomaticMode && _inputMode == 2 && _originalItemSrNoType == 2;

        // Whether to show the Starting Auto Number textbox
        // Only show for Serial Numbers (not Batch) when Automatic mode is selected
        public bool ShowStartingAutoNumber => !UsedForBatchAutoNum && IsAutomaticMode;

        // Whether to show the entire Automatic Numbering section
        public bool ShowAutomaticControls => IsAutomaticMode;

        private string _titleText;
        public string TitleText
        {
            get => _titleText;
            set => setProperty(ref _titleText, value);
        }

        private string _itemName;
        public string ItemName
        {
            get => _itemName;
            set => setProperty(ref _itemName, value);
        }

        private string _numberingType;
        public string NumberingType
        {
            get => _numberingType;
            set
            {
                // The visibility flags are computed properties with no setters of their own, so
                // they are re-raised here. Any value other than "Automatic" counts as manual.
                // Example: switching from Manual to Automatic outside SetItemDTO raises five
                // flags, rewrites the title and then reloads the structure list.
                if (setProperty(ref _numberingType, value))
                {
                    onPropertyChanged(nameof(IsAutomaticMode));
                    onPropertyChanged(nameof(ShowAutomaticControls));
                    onPropertyChanged(nameof(ShowWarrantySection));
                    onPropertyChanged(nameof(ShowRegenerateAutoNo));
                    onPropertyChanged(nameof(ShowStartingAutoNumber));
                    updateTitle(); // Update title when numbering type changes
                    // Reload structures when auto mode is selected (not during initial load)
                    if (value == "Automatic" && !_isLoading)
                    {
                        LoadStructuresInList();
                    }
                }
            }
        }

        /// <summary>
        /// Kept as text for the binding. It is parsed with int.TryParse wherever it is used, and
        /// checkStructureConfig may reset it to "1".
        /// </summary>
        private string _startingAutoNumber;
        public string StartingAutoNumber
        {
            get => _startingAutoNumber;
            set => setProperty(ref _startingAutoNumber, value);
        }

        /// <summary>
        /// Holds one of the RenumberingFrequencyList entries or an empty string. The helpers below
        /// map Daily, Monthly and Yearly to 1, 2 and 3, and anything else to 0.
        /// </summary>
        private string _renumberingFrequency;
        public string RenumberingFrequency
        {
            get => _renumberingFrequency;
            set => setProperty(ref _renumberingFrequency, value);
        }

        /// <summary>
        /// Changing it reloads nothing. On OK, checkStructureConfig and
        /// checkIfNumberingConfigChanged compare it with _originalStructureName.
        /// </summary>
        private string _structureName;
        public string StructureName
        {
            get => _structureName;
            set => setProperty(ref _structureName, value);
        }

        private bool _regenerateAutoNo;
        public bool RegenerateAutoNo
        {
            get => _regenerateAutoNo;
            set => setProperty(ref _regenerateAutoNo, value);
        }

        // Warranty fields
        private bool _trackPurchaseWarranty;
        public bool TrackPurchaseWarranty
        {
            get => _trackPurchaseWarranty;
            set
            {
                // Raises ShowPurchaseWarrantyMonths, which combines this flag with
                // ShowWarrantySection. The sale and installation flags below follow the same
                // pattern with their own Show property.
                if (setProperty(ref _trackPurchaseWarranty, value))
                {
                    onPropertyChanged(nameof(ShowPurchaseWarrantyMonths));
                    updateTitle(); // Update title when warranty tracking changes
                }
            }
        }

        /// <summary>
        /// Month counts are kept as strings. UpdateItemDTO stores 0 for any text that int.TryParse
        /// rejects, such as "" or "12a".
        /// </summary>
        private string _purchaseWarrantyMonths;
        public string PurchaseWarrantyMonths
        {
            get => _purchaseWarrantyMonths;
            set => setProperty(ref _purchaseWarrantyMonths, value);
        }

        private bool _trackSaleWarranty;
        public bool TrackSaleWarranty
        {
            get => _trackSaleWarranty;
            set
            {
                if (setProperty(ref _trackSaleWarranty, value))
                {
                    onPropertyChanged(nameof(ShowPolicyPeriod));
                    updateTitle(); // Update title when warranty tracking changes
                }
            }
        }

        private string _policyPeriod;
        public string PolicyPeriod
        {
            get => _policyPeriod;
            set => setProperty(ref _policyPeriod, value);
        }

        private bool _trackInstallationWarranty;
        public bool TrackInstallationWarranty
        {
            get => _trackInstallationWarranty;
            set
            {
                if (setProperty(ref _trackInstallationWarranty, value))
                {
                    onPropertyChanged(nameof(ShowInstallWarrantyMonths));
                    updateTitle(); // Update title when warranty tracking changes
                }
            }
        }

        private string _installWarrantyMonths;
        public string InstallWarrantyMonths
        {
            get => _installWarrantyMonths;
            set => setProperty(ref _installWarrantyMonths, value);
        }

        // Warranty visibility properties
        // Only show if both TrackXxxWarranty flag is checked AND ShowWarrantySection is true
        public bool ShowPurchaseWarrantyMonths => TrackPurchaseWarranty && ShowWarrantySection;
        public bool ShowPolicyPeriod => TrackSaleWarranty && ShowWarrantySection;
        public bool ShowInstallWarrantyMonths => TrackInstallationWarranty && ShowWarrantySection;


        // Observable collections
        public ObservableCollection<string> NumberingTypeList { get; set; }
        public ObservableCollection<string> RenumberingFrequencyList { get; set; }
        public ObservableCollection<string> StructureNameList { get; set; }

        // Commands
        public ICommand ConfigureCommand { get; }
        public ICommand RenumberingCommand { get; }
        public ICommand OkCommand { get; }

        // Input mode: 1 = New, 2 = Edit
        private int _inputMode = 1;

        public frmItemSNTypeViewModel()
        {
            // Initialize lists
            NumberingTypeList = new ObservableCollection<string>
            {
                "Manual",
                "Automatic"
            };

            RenumberingFrequencyList = new ObservableCollection<string>
            {
                "Daily",
                "Monthly",
                "Yearly"
            };

            // The assignments below go through the setters and so raise notifications. Setting
            // NumberingType to Manual does not load structures, because the setter loads them only
            // for Automatic.
            StructureNameList = new ObservableCollection<string>();

            // Initialize default values
            NumberingType = "Manual";
            StartingAutoNumber = "1";
            RenumberingFrequency = "";
            StructureName = "";
            RegenerateAutoNo = false;

            // Initialize warranty defaults
            TrackPurchaseWarranty = false;
            PurchaseWarrantyMonths = "0";
            TrackSaleWarranty = false;
            PolicyPeriod = "0";
            TrackInstallationWarranty = false;
            InstallWarrantyMonths = "0";

            // Default to NOT batch numbering
            UsedForBatchAutoNum = false;

            // The UsedForBatchAutoNum assignment above equals the field's default, so its setter
            // raised nothing. This call makes the title reflect the final state regardless.
            updateTitle(); // Initial title

            // Commands
            ConfigureCommand = new RelayCommand(_ => configure());
            RenumberingCommand = new RelayCommand(_ => renumbering());
            OkCommand = new RelayCommand(_ => ok());
        }

        /// <summary>
        /// Set the ItemDTO for editing.
        /// </summary>
        public void SetItemDTO(Controller.DTOs.ItemDTO dto, bool usedForBatch = false, int inputMode = 1)
        {
            // A null DTO leaves all earlier loaded state as it was, including the item code
            // GetItemCode reports.
            if (dto == null) return;

            _isLoading = true; // Prevent structure reload during load
            _itemDto = dto;
            // An _inputMode of 2 means edit, and it gates ShowRegenerateAutoNo and
            // checkStructureConfig. Neither this field nor the originals raise notifications,
            // which is one reason for the explicit re-raises at the end.
            _inputMode = inputMode;

            // Store original values for renumbering detection
            _originalItemSrNoType = dto.ItemSrNoType;
            _originalItemBatchNoType = dto.ItemBatchNoType;

            // Set this FIRST as it affects warranty visibility
            UsedForBatchAutoNum = usedForBatch;

            ItemName = dto.Name ?? "";

            if (usedForBatch)
            {
                // Load batch values
                NumberingType = dto.ItemBatchNoType == 2 ? "Automatic" : "Manual";
                // A type of 2 shows as Automatic and every other value as Manual. A stored start
                // of 0 or less shows as "1"; for example, ItemAutoBatchNum -5 gives "1".
                StartingAutoNumber = dto.ItemAutoBatchNum > 0 ? dto.ItemAutoBatchNum.ToString() : "1";
                StructureName = dto.ItemBatchNoStructure ?? "";
                RenumberingFrequency = getFrequencyStringForBatch(dto.ItemBatchNoFrequency);
                
                // Store for change detection
                _originalStructureName = StructureName;
                // _originalStructureName is read back from the property, so a null structure in
                // the DTO is recorded as "".
                _originalFrequency = dto.ItemBatchNoFrequency;
            }
            else
            {
                // Load serial number values
                NumberingType = dto.ItemSrNoType == 2 ? "Automatic" : "Manual";
                StartingAutoNumber = dto.ItemAutoSrNum > 0 ? dto.ItemAutoSrNum.ToString() : "1";
                StructureName = dto.ItemSrNoStructure ?? "";
                RenumberingFrequency = getFrequencyString(dto.ItemSrNoFrequency);
                
                // Store for change detection
                _originalStructureName = StructureName;
                _originalFrequency = dto.ItemSrNoFrequency;

                // Load warranty values (only available in serial number section)
                TrackPurchaseWarranty = dto.TrackPurcWarranty;
                // Warranty values are read only in the serial branch. Loading in batch mode leaves
                // the warranty properties as they were.
                PurchaseWarrantyMonths = dto.PurcWarrMonth.ToString();
                TrackSaleWarranty = dto.TrackSaleWarranty;
                PolicyPeriod = dto.SaleWarrMonth.ToString();
                TrackInstallationWarranty = dto.TrackInstallWarranty;
                InstallWarrantyMonths = dto.InstallWarrMonth.ToString();
            }

            // Cleared before the checks below, so the explicit LoadStructuresInList call at the
            // end is the only load.
            _isLoading = false;

            // Force raise all PropertyChanged events to ensure UI updates
            updateTitle(); // Update title
            // Assignments equal to the current value raised nothing inside setProperty, and the
            // computed flags read fields that never notify. Everything the view binds is therefore
            // announced again here.
            onPropertyChanged(nameof(ShowRegenerateAutoNo));
            onPropertyChanged(nameof(ShowWarrantySection));
            onPropertyChanged(nameof(ShowAutomaticControls));
            onPropertyChanged(nameof(ShowStartingAutoNumber));
            onPropertyChanged(nameof(ShowPurchaseWarrantyMonths));
            onPropertyChanged(nameof(ShowPolicyPeriod));
            onPropertyChanged(nameof(ShowInstallWarrantyMonths));
            onPropertyChanged(nameof(IsAutomaticMode));
            onPropertyChanged(nameof(NumberingType));
            onPropertyChanged(nameof(StartingAutoNumber));
            onPropertyChanged(nameof(RenumberingFrequency));
            onPropertyChanged(nameof(StructureName));
            onPropertyChanged(nameof(TrackPurchaseWarranty));
            onPropertyChanged(nameof(PurchaseWarrantyMonths));
            onPropertyChanged(nameof(TrackSaleWarranty));
            onPropertyChanged(nameof(PolicyPeriod));
            onPropertyChanged(nameof(TrackInstallationWarranty));
            onPropertyChanged(nameof(InstallWarrantyMonths));

            // If Automatic mode, load structures
            if (NumberingType == "Automatic")
            {
                // Loads the serial or the batch format list according to UsedForBatchAutoNum,
                // which was set at the start of this method.
                LoadStructuresInList();
            }
        }

        /// <summary>
        /// Update the ItemDTO with current values.
        /// </summary>
        public void UpdateItemDTO()
        {
            // Writes into the DTO passed to SetItemDTO, so the caller sees the changes on its own
            // object. Only the side chosen by UsedForBatchAutoNum is written.
            if (_itemDto == null) return;

            // Handle structure and frequency change detection (only when loaded/edit mode)
            if (NumberingType == "Automatic")
            {
                // Runs before StartingAutoNumber is parsed below, because in edit mode it may
                // reset the text to "1", and that value then lands in the DTO.
                checkStructureConfig();
            }

            if (UsedForBatchAutoNum)
            {
                // Example: Automatic with StartingAutoNumber "abc" stores type 2 and start 1.
                // Manual stores type 1 and still writes the parsed start, structure and frequency.
                _itemDto.ItemBatchNoType = (short)(NumberingType == "Automatic" ? 2 : 1);
                _itemDto.ItemAutoBatchNum = int.TryParse(StartingAutoNumber, out int batchNum) ? batchNum : 1;
                _itemDto.ItemBatchNoStructure = StructureName ?? "";
                _itemDto.ItemBatchNoFrequency = getFrequencyIntForBatch(RenumberingFrequency);
            }
            else
            {
                _itemDto.ItemSrNoType = (short)(NumberingType == "Automatic" ? 2 : 1);
                _itemDto.ItemAutoSrNum = int.TryParse(StartingAutoNumber, out int srNum) ? srNum : 1;
                _itemDto.ItemSrNoStructure = StructureName ?? "";
                _itemDto.ItemSrNoFrequency = getFrequencyInt(RenumberingFrequency);

                // Warranty
                _itemDto.TrackPurcWarranty = TrackPurchaseWarranty;
                _itemDto.PurcWarrMonth = int.TryParse(PurchaseWarrantyMonths, out int purcMonth) ? purcMonth : 0;
                _itemDto.TrackSaleWarranty = TrackSaleWarranty;
                _itemDto.SaleWarrMonth = int.TryParse(PolicyPeriod, out int saleMonth) ? saleMonth : 0;
                _itemDto.TrackInstallWarranty = TrackInstallationWarranty; // Mapped to TrackInstallWarranty
                _itemDto.InstallWarrMonth = int.TryParse(InstallWarrantyMonths, out int installMonth) ? installMonth : 0;
            }
        }

        // Helper methods for frequency conversion
        private string getFrequencyString(int frequency)
        {
            // Shared table for serial numbers: 1 Daily, 2 Monthly, 3 Yearly. Any other code, such
            // as 0, shows as an empty frequency and saves back as 0.
            return frequency switch
            {
                1 => "Daily",
                2 => "Monthly",
                3 => "Yearly",
                _ => ""
            };
        }

        private string getFrequencyStringForBatch(int frequency)
        {
            // Same table as getFrequencyString, used for the batch side.
            return frequency switch
            {
                1 => "Daily",
                2 => "Monthly",
                3 => "Yearly",
                _ => ""
            };
        }

        private int getFrequencyInt(string frequency)
        {
            // Inverse of getFrequencyString. An empty or unknown string gives 0, which
            // validateItemNumbering rejects in Automatic mode.
            return frequency switch
            {
                "Daily" => 1,
                "Monthly" => 2,
                "Yearly" => 3,
                _ => 0
            };
        }

        private int getFrequencyIntForBatch(string frequency)
        {
            return frequency switch
            {
                "Daily" => 1,
                "Monthly" => 2,
                "Yearly" => 3,
                _ => 0
            };
        }

        /// <summary>
        /// Check if structure or frequency changed, and reset starting number if needed
        /// </summary>
        private void checkStructureConfig()
        {
            // Only for edit mode (InputMode == 2)
            if (_inputMode != 2) return;

            // Example in edit mode: loaded with structure A and Monthly (2), now set to Yearly
            // (3). The frequency differs, so the start resets to "1". The structure comparison is
            // ordinal and case-sensitive, so "ab" and "AB" count as a change.
            if (UsedForBatchAutoNum)
            {
                var currentFreq = getFrequencyIntForBatch(RenumberingFrequency);
                if (_originalStructureName != StructureName || _originalFrequency != currentFreq)
                {
                    StartingAutoNumber = "1";
                }
            }
            else
            {
                var currentFreq = getFrequencyInt(RenumberingFrequency);
                if (_originalStructureName != StructureName || _originalFrequency != currentFreq)
                {
                    StartingAutoNumber = "1";
                }
            }
        }

        private void updateTitle()
        {
            // ShowWarrantySection reads the company setting, so a serial item gets the warranty
            // title only when that setting is on.
            if (UsedForBatchAutoNum)
            {
                TitleText = "Item - Batch Numbering Type Details";
            }
            else
            {
                TitleText = ShowWarrantySection ? "Item - Serial Numbering Type & Warranty Details" : "Item - Serial Numbering Type Details";
            }
        }

        /// <summary>
        /// Only raises the event; what gets cleared is up to its subscribers.
        /// </summary>
        private void configure()
        {
            // Signal View to clear Item Configs collection immediately
            RequestConfigureStructure?.Invoke(this, EventArgs.Empty);
        }
        
        // Method to refresh the StructureNameList with the given structures
        public void RefreshStructureList(IEnumerable<string> structures, string selectedStructure = null)
        {
            // Replaces the whole list. The Clear and Add calls do not change StructureName.
            StructureNameList.Clear();
            foreach (var structure in structures)
            {
                StructureNameList.Add(structure);
            }
            // selectedStructure takes precedence. Otherwise, a non-blank current name that is
            // missing from the new list is replaced by the first entry, or by "" when the list is
            // empty. A blank current name stays blank.
            if (!string.IsNullOrWhiteSpace(selectedStructure))
            {
                // Update property directly without triggering LoadStructuresInList
                StructureName = selectedStructure;
            }
            else if (!string.IsNullOrWhiteSpace(StructureName) && !StructureNameList.Contains(StructureName))
            {
                // Current selection doesn't exist in list, select first item
                StructureName = StructureNameList.Count > 0 ? StructureNameList[0] : "";
            }
            onPropertyChanged(nameof(StructureNameList));
        }
        
        /// <summary>
        /// Load structure names from database into the dropdown list.
        /// </summary>
        public void LoadStructuresInList()
        {
            // A new MasterService is created and the formats are fetched anew on each call. Unlike
            // RefreshStructureList, this leaves StructureName as is, even when it is not in the
            // new list.
            var masterService = new Controller.Services.MasterService();
            List<string> structures;
            
            if (UsedForBatchAutoNum)
            {
                structures = masterService.getAllItemBatchAutoNumFormats();
            }
            else
            {
                structures = masterService.getAllItemSrAutoNumFormats();
            }
            
            StructureNameList.Clear();
            foreach (var structureName in structures)
            {
                StructureNameList.Add(structureName);
            }
            
            onPropertyChanged(nameof(StructureNameList));
        }

        /// <summary>
        /// Public method to get current frequency int value.
        /// </summary>
        public int GetCurrentFrequencyInt()
        {
            // Example: "Monthly" gives 2 in either mode, and a blank frequency gives 0.
            if (UsedForBatchAutoNum)
            {
                return getFrequencyIntForBatch(RenumberingFrequency);
            }
            return getFrequencyInt(RenumberingFrequency);
        }

        /// <summary>
        /// Public method to get Item code.
        /// </summary>
        public long GetItemCode()
        {
            // Returns 0 when no DTO is loaded. checkIfNumberingConfigChanged returns early on 0.
            return _itemDto?.tmpCode ?? 0;
        }

        /// <summary>
        /// Renumbers at once from the current form values rather than from the DTO, and writes
        /// nothing into the DTO. Only the frequency mapping depends on UsedForBatchAutoNum.
        /// </summary>
        private void renumbering()
        {
            // Validation
            if (string.IsNullOrWhiteSpace(StructureName))
            {
                PopupService.Instance.FieldInvalidMsg("Structure name can not be blank.", "Invalid Data !!");
                return;
            }

            // Confirmation
            var confirm = PopupService.Instance.AskYesNo(
                "Do you want to regenerate item - serial numbers ?",
                "Item - Serial Numbers Renumbering");

            if (!confirm) return;

            // Call renumbering
            int startNum = 0;
            // int.TryParse sets startNum to 0 when the text is not a number; for example, "" gives
            // 0.
            int.TryParse(StartingAutoNumber, out startNum);
            
            int frequency = UsedForBatchAutoNum
                ? getFrequencyIntForBatch(RenumberingFrequency)
                : getFrequencyInt(RenumberingFrequency);

            var masterService = new Controller.Services.MasterService();
            // The two trailing flags are interpreted by MasterService. This path passes true,
            // false, the same pair as the Manual to Automatic case in
            // checkIfNumberingConfigChanged.
            bool success = masterService.renumberManual2Automatic(
                (int)GetItemCode(),
                startNum,
                StructureName,
                frequency,
                true,
                false);

            // On false, nothing is shown and no event is raised. On true, the parent is told to
            // reload.
            if (success)
            {
                PopupService.Instance.ShowSuccess(
                    "Item - Serial Renumbering",
                    "Item - Serial Numbers has been renumbered sucessfully.",
                    null);
                
                // Notify parent that renumbering completed - trigger reload
                SerialNumbersRenumbered?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Example for serial, Automatic, structure "S" and start "0": fails with the
        /// starting-number message. Batch mode skips the start check, and the frequency check uses
        /// getFrequencyInt, whose table matches the batch one.
        /// </summary>
        private bool validateItemNumbering(out string errorMessage)
        {
            errorMessage = string.Empty;

            // Only validate when Automatic type is selected
            if (NumberingType == "Manual")
            {
                return true; // Manual mode is always valid
            }

            // Structure name is ALWAYS required for Automatic mode (for both Serial and Batch)
            if (string.IsNullOrWhiteSpace(StructureName))
            {
                errorMessage = "Auto Numbering Strucuture can not be blank.";
                return false;
            }

            // Starting Auto Number is only required for Serial Numbers (not Batch)
            if (!UsedForBatchAutoNum)
            {
                if (!int.TryParse(StartingAutoNumber, out int startNum) || startNum <= 0)
                {
                    errorMessage = "Starting Auto Number can not be zero.";
                    return false;
                }
            }

            // Frequency is required for Automatic mode
            // Batch: "Item - Batch Numbering Frequency can not be blank."
            // Serial: "Item - Serial Numbering Frequency can not be blank."
            if (string.IsNullOrWhiteSpace(RenumberingFrequency) || getFrequencyInt(RenumberingFrequency) <= 0)
            {
                if (UsedForBatchAutoNum)
                {
                    errorMessage = "Item - Batch Numbering Frequency can not be blank.";
                }
                else
                {
                    errorMessage = "Item - Serial Numbering Frequency can not be blank.";
                }
                return false;
            }

            return true; // All validations passed
        }

        /// <summary>
        /// Order matters: the DTO must be updated before checkIfNumberingConfigChanged, which
        /// compares the DTO's new values with the originals captured at load. IsConfirmed is set
        /// only after the renumbering step returns.
        /// </summary>
        private void ok()
        {
            // Validate first
            if (!validateItemNumbering(out string errorMessage))
            {
                // On failure, the popup stays open and IsConfirmed is unchanged.
                PopupService.Instance.FieldInvalidMsg(errorMessage, "Invalid Data !!");
                return;
            }

            // Update DTO with current values
            UpdateItemDTO();

            // Check for numbering configuration changes and trigger renumbering dialogs
            checkIfNumberingConfigChanged();

            // Set confirmed and close
            IsConfirmed = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Check if numbering configuration changed and show confirmation dialogs for renumbering.
        /// Compares captured _originalItemSrNoType/_originalItemBatchNoType vs current DTO values.
        /// Handles Auto→Manual, Manual→Auto and Auto with changed structure, for serial and batch numbering.
        /// </summary>
        private void checkIfNumberingConfigChanged()
        {
            // GetItemCode returns the DTO's tmpCode, or 0 with no DTO, so this skips both cases.
            // It also keeps the _itemDto reads below from running on null.
            if (GetItemCode() == 0) return;

            var masterService = new Controller.Services.MasterService();

            if (UsedForBatchAutoNum)
            {
                // BATCH NUMBERING CASES
                
                // Case 1: Auto → Manual for Batch
                if (_originalItemBatchNoType == 2 && _itemDto.ItemBatchNoType == 1)
                {
                    // Automatic to Manual runs at once without asking, then signals a reload.
                    masterService.renumberAutomatic2Manual((int)GetItemCode());
                    SerialNumbersRenumbered?.Invoke(this, EventArgs.Empty);
                }
                // Case 2: Manual → Auto for Batch
                else if (_originalItemBatchNoType == 1 && _itemDto.ItemBatchNoType == 2)
                {
                    var confirm = PopupService.Instance.AskYesNo(
                        "Item - Batch Numbering Type has been changed to Automatic. Do you want to renumber all the item - Batch numbers ?",
                        "Renumber Item - Batch Numbers");

                    if (confirm)
                    {
                        // Start, structure and frequency come from the DTO, which already includes
                        // any reset of the start to 1 made by checkStructureConfig.
                        masterService.renumberManual2Automatic(
                            (int)GetItemCode(),
                            _itemDto.ItemAutoBatchNum,
                            _itemDto.ItemBatchNoStructure,
                            _itemDto.ItemBatchNoFrequency,
                            true,
                            false);

                        PopupService.Instance.ShowSuccess(
                            "Item - Batch Renumbering",
                            "Item - Batch Numbers has been renumbered sucessfully.",
                            null);
                        
                        SerialNumbersRenumbered?.Invoke(this, EventArgs.Empty);
                    }
                }
                // Case 3: Same Auto + Structure Changed for Batch
                else if (_originalItemBatchNoType == 2 && _itemDto.ItemBatchNoType == 2)
                {
                    // Only the structure is compared here, ignoring case, so a frequency change
                    // alone does not prompt. Original types other than 1 or 2 match none of the
                    // three cases.
                    bool structureChanged = !string.Equals(_originalStructureName, _itemDto.ItemBatchNoStructure, StringComparison.OrdinalIgnoreCase);
                    
                    if (structureChanged)
                    {
                        var confirm = PopupService.Instance.AskYesNo(
                            "Auto Numbering Structure has been changed. Do you want to renumber all the item - Batch numbers ?",
                            "Renumber Item - Batch Numbers");

                        if (confirm)
                        {
                            // Passes false as the fifth argument, where the Manual to Automatic
                            // case passes true.
                            masterService.renumberManual2Automatic(
                                (int)GetItemCode(),
                                _itemDto.ItemAutoBatchNum,
                                _itemDto.ItemBatchNoStructure,
                                _itemDto.ItemBatchNoFrequency,
                                false,
                                false);

                            PopupService.Instance.ShowSuccess(
                                "Item - Batch Renumbering",
                                "Item - Batch Numbers has been renumbered sucessfully.",
                                null);
                            
                            SerialNumbersRenumbered?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
            }
            else
            {
                // SERIAL NUMBER CASES
                
                // Case 1: Auto → Manual
                if (_originalItemSrNoType == 2 && _itemDto.ItemSrNoType == 1)
                {
                    masterService.renumberAutomatic2Manual((int)GetItemCode());
                    SerialNumbersRenumbered?.Invoke(this, EventArgs.Empty);
                }
                // Case 2: Manual → Auto
                else if (_originalItemSrNoType == 1 && _itemDto.ItemSrNoType == 2)
                {
                    var confirm = PopupService.Instance.AskYesNo(
                        "Item - Serial Numbering Type has been changed to Automatic. Do you want to renumber all the item - serial numbers ?",
                        "Renumber Item - Serial Numbers");

                    if (confirm)
                    {
                        // Example in edit mode: loaded as Manual with no structure, now Automatic
                        // with structure S, Daily and start 100. checkStructureConfig saw the
                        // structure change and reset the start, so this call gets start 1,
                        // structure S and frequency 1.
                        masterService.renumberManual2Automatic(
                            (int)GetItemCode(),
                            _itemDto.ItemAutoSrNum,
                            _itemDto.ItemSrNoStructure,
                            _itemDto.ItemSrNoFrequency,
                            true,
                            false);

                        PopupService.Instance.ShowSuccess(
                            "Item - Serial Renumbering",
                            "Item - Serial Numbers has been renumbered sucessfully.",
                            null);
                        
                        SerialNumbersRenumbered?.Invoke(this, EventArgs.Empty);
                    }
                }
                // Case 3: Same Auto + Structure Changed
                else if (_originalItemSrNoType == 2 && _itemDto.ItemSrNoType == 2)
                {
                    // As in the batch branch, only the structure sets this flag.
                    bool structureOrFreqChanged = false;
                    
                    // Check if structure changed
                    if (!string.Equals(_originalStructureName, _itemDto.ItemSrNoStructure, StringComparison.OrdinalIgnoreCase))
                    {
                        structureOrFreqChanged = true;
                    }

                    if (structureOrFreqChanged)
                    {
                        var confirm = PopupService.Instance.AskYesNo(
                            "Auto Numbering Structure has been changed. Do you want to renumber all the item - serial numbers ?",
                            "Renumber Item - Serial Numbers");

                        if (confirm)
                        {
                            masterService.renumberManual2Automatic(
                                (int)GetItemCode(),
                                _itemDto.ItemAutoSrNum,
                                _itemDto.ItemSrNoStructure,
                                _itemDto.ItemSrNoFrequency,
                                false,
                                false);

                            PopupService.Instance.ShowSuccess(
                                "Item - Serial Renumbering",
                                "Item - Serial Numbers has been renumbered sucessfully.",
                                null);
                            
                            SerialNumbersRenumbered?.Invoke(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void onPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Uses the type's default equality, so strings compare by value. On equal input it raises
        /// nothing and returns false, which the setters above use to gate their dependent
        /// notifications. Example: setting NumberingType to "Manual" twice raises once.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            onPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
