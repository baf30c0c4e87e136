/*
 * Backs the screen that creates or modifies one country or state master record. The constructor
 * fixes the mode (1 create, 2 modify) and the master type, builds the action buttons and top bar,
 * and in modify mode loads the record by name, keeping that name in _oldName. Save validates the
 * fields, builds a CountryDTO and hands it to CountryService, then clears the form. The
 * IKeyHandler members let a shared key handler drive save, delete, copy and record stepping.
 * Delete, copy, previous and next act only in modify mode, and copy, previous and next also need
 * the loaded name in _oldName, which clearFields empties.
 */
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Services;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class CountryMasterViewModel : ViewModelBase, IKeyHandler
    {
        private readonly ICountryService _countryService;
        private readonly IMasterValidatorService _validatorService;
        /// <summary>
        /// 1 means create and 2 modify; the title says "Create" only for 1, and only 2 loads a
        /// record, enables previous and next, and allows delete.
        /// </summary>
        private int _mode;
        private short _mastType;
        /// <summary>
        /// Name of the record as loaded in modify mode; populateDTO, deleteRec, copyRec and record
        /// navigation all look the record up by it, so it must keep the stored name while the user
        /// edits CountryName.
        /// </summary>
        private string _oldName = "";
        /// <summary>
        /// While a message box is open, further validation, success or failure messages are dropped
        /// rather than stacked.
        /// </summary>
        private bool _isShowingMessage;

        private string _countryName;
        private string _countryCode;
        private short _addInfo;
        private string _tinDigit;
        private string _titleText;
        private IEnumerable<ButtonItem> _actionItems;

        public short MastType => _mastType;

        public event EventHandler RequestClose;

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string CountryName
        {
            get => _countryName;
            // A value longer than 40 characters is ignored without notice, so the field keeps its
            // previous text; null is accepted.
            set { if (value != null && value.Length <= 40) SetProperty(ref _countryName, value); else if (value == null) SetProperty(ref _countryName, value); }
        }

        public string CountryCode
        {
            get => _countryCode;
            // Same rule with a limit of 2: a value such as "123" is dropped and the old code
            // stays.
            set { if (value != null && value.Length <= 2) SetProperty(ref _countryCode, value); else if (value == null) SetProperty(ref _countryCode, value); }
        }

        public short AddInfo
        {
            get => _addInfo;
            set { SetProperty(ref _addInfo, value); }
        }

        public string TinDigit
        {
            get => _tinDigit;
            set { SetProperty(ref _tinDigit, value); }
        }

        public string TitleText
        {
            get => _titleText;
            set
            {
                // The constructor first sets TitleText before TopMenu exists, so the null check
                // skips the copy there; later changes are copied into the top bar's title.
                if (SetProperty(ref _titleText, value))
                {
                    if (TopMenu != null && TopMenu.Count > 0)
                        TopMenu[0].TitleText = value;
                }
            }
        }

        public IEnumerable<ButtonItem> ActionItems
        {
            get => _actionItems;
            set => SetProperty(ref _actionItems, value);
        }

        public ICommand SaveCommand { get; }
        public ICommand SaveAndNewCommand { get; }
        public ICommand CancelCommand { get; }

        public CountryMasterViewModel(short mastType, int mode, string mastName = "")
        {
            _mode = mode;
            _mastType = mastType;
            _countryService = new CountryService();
            _validatorService = new MasterValidatorService();

            // For example, mode 1 with COUNTRY_MAST gives "Create Country", while mode 2 with any
            // other type gives "Modify State".
            TitleText = (_mode == 1 ? "Create" : "Modify") + " " + (_mastType == MasterConstants.COUNTRY_MAST ? "Country" : "State");

            SaveCommand = new RelayCommand(_ => save());
            SaveAndNewCommand = new RelayCommand(_ => saveAndNew());
            CancelCommand = new RelayCommand(_ => cancel());

            ActionItems = new List<ButtonItem>
            {
                new ButtonItem { Label = "Save", Command = SaveCommand },
                new ButtonItem { Label = "Save & New", Command = SaveAndNewCommand },
                new ButtonItem { Label = "Cancel", Command = CancelCommand }
            };

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    // Set here because the TitleText setter ran while TopMenu was still null and
                    // could not pass the title on.
                    TitleText = TitleText,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCmdExectute)
                }
            };

            AddInfo = 0;
            TinDigit = "";

            if (_mode == 2 && !string.IsNullOrEmpty(mastName))
            {
                loadFieldsFromDTO(mastName);
            }
        }

        /// <summary>
        /// Only modify mode takes the code and remembers the name in _oldName; in create mode, as
        /// when copyRec prefills a new screen, neither is set, so populateDTO later sends code 0
        /// and a new record is made.
        /// </summary>
        public void loadFieldsFromDTO(CountryDTO dto)
        {
            if (dto == null) return;

            if (_mode == 2)
            {
                _oldName = dto.Name;
                // Goes through the 2-character CountryCode setter, so a code of 123 becomes "123",
                // is dropped, and the previous code stays.
                CountryCode = dto.Code.ToString();
            }

            CountryName = dto.Name;
            AddInfo = dto.AddInfo;
            TinDigit = dto.TinDigit;
        }

        /// <summary>
        /// An unknown name leaves the form and _oldName as they were, so a failed lookup during
        /// navigation keeps the current record.
        /// </summary>
        private void loadFieldsFromDTO(string name)
        {
            CountryDTO dto = _countryService.getCountryByName(name);
            if (dto != null)
            {
                loadFieldsFromDTO(dto);
            }
        }

        /// <summary>
        /// A blank or whitespace name fails first; otherwise the validator gets the country master
        /// type, the typed name, _oldName and the mode, and any rejection is shown as an existing
        /// master.
        /// </summary>
        public bool validateCountryName()
        {
            if (string.IsNullOrWhiteSpace(CountryName))
            {
                showValidationMessage("master name is blank");
                return false;
            }

            string errorMsg;
            bool isValid = _validatorService.validateMasterName(MasterConstants.COUNTRY_MAST, CountryName, _oldName, _mode, 0, out errorMsg, "Name");
            if (!isValid)
            {
                showValidationMessage("master already exist");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks run in order and stop at the first failure with its own message: the name, then
        /// TinDigit must be non-blank, at most 2 characters and letters only, so "AB" passes while
        /// "A1" and "ABC" fail.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateCountryName())
                return false;

            if (string.IsNullOrWhiteSpace(TinDigit))
            {
                showValidationMessage("Code is required.");
                return false;
            }
            if (TinDigit.Length > 2)
            {
                showValidationMessage("Code must be at most 2 characters.");
                return false;
            }
            if (!TinDigit.All(char.IsLetter))
            {
                showValidationMessage("Code must contain only alphabets.");
                return false;
            }

            return true;
        }

        private bool validateAgainstDataSource()
        {
            return true;
        }

        /// <summary>
        /// MessageBox.Show is modal, so the flag stays set until the user dismisses the box.
        /// </summary>
        private void showValidationMessage(string message)
        {
            if (_isShowingMessage) return;
            _isShowingMessage = true;
            MessageBox.Show(message, "Validation Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            _isShowingMessage = false;
        }

        /// <summary>
        /// Modify mode sends the code of the record loaded under the old name, so the service
        /// updates it; create mode sends code 0. The screen's own master type goes with it.
        /// </summary>
        private CountryDTO populateDTO()
        {
            return new CountryDTO
            {
                Name = CountryName,
                Code = _mode == 2 ? (_countryService.getCountryByName(_oldName)?.Code ?? 0) : 0,
                MasterType = _mastType,
                AddInfo = AddInfo,
                TinDigit = TinDigit
            };
        }

        /// <summary>
        /// On success the fields are cleared but the screen stays open; on failure the service's
        /// message is shown and the fields are kept for correction.
        /// </summary>
        private void save()
        {
            if (!validateInputs())
                return;

            if (!validateAgainstDataSource())
                return;

            var dto = populateDTO();
            string message = "";
            bool success;

            if (_mode == 2)
            {
                success = _countryService.createCountry(dto, out message);
            }
            else
            {
                success = _countryService.createCountry(dto, out message);
            }

            if (success)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    MessageBox.Show($"Country '{CountryName}' saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    _isShowingMessage = false;
                }

                clearFields();
            }
            else
            {
                if (_isShowingMessage) return;
                _isShowingMessage = true;
                MessageBox.Show($"Failed to save: {message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _isShowingMessage = false;
            }
        }

        /// <summary>
        /// Same steps as save: validate, build the DTO, call the service, report, and clear on
        /// success.
        /// </summary>
        private void saveAndNew()
        {
            if (!validateInputs())
                return;

            if (!validateAgainstDataSource())
                return;

            var dto = populateDTO();
            string message = "";
            bool success;

            if (_mode == 2)
            {
                success = _countryService.createCountry(dto, out message);
            }
            else
            {
                success = _countryService.createCountry(dto, out message);
            }

            if (success)
            {
                if (!_isShowingMessage)
                {
                    _isShowingMessage = true;
                    MessageBox.Show($"Country '{CountryName}' saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
                    _isShowingMessage = false;
                }

                clearFields();
            }
            else
            {
                if (_isShowingMessage) return;
                _isShowingMessage = true;
                MessageBox.Show($"Failed to save: {message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                _isShowingMessage = false;
            }
        }

        /// <summary>
        /// CountryCode is not reset here. Emptying _oldName cuts the link to the loaded record, so
        /// copyRec, prevRec and nextRec return early afterwards.
        /// </summary>
        private void clearFields()
        {
            CountryName = "";
            AddInfo = 0;
            TinDigit = "";
            _oldName = "";
        }

        /// <summary>
        /// Goes back only if the navigation stack allows it; otherwise the screen stays open with
        /// the fields emptied.
        /// </summary>
        private void cancel()
        {
            clearFields();
            backCmdExectute(null);
        }

        private void backCmdExectute(object obj)
        {
            if (NavigationService.Instance.CanGoBack)
            {
                NavigationService.Instance.GoBack();
            }
        }

        //IKeyHandler Stuff
        public string FormTag => "MASTER";
        public int FormState => 0;
        /// <summary>
        /// Reports 2 for modify and 1 for any other mode value.
        /// </summary>
        int IKeyHandler.InputMode => _mode == 2 ? 2 : 1;
        public bool KeyPressed
        {
            get => _keyPressed;
            set => _keyPressed = value;
        }

        private bool _keyPressed;

        public bool AllowCopyRec => false;
        /// <summary>
        /// Offered only in modify mode, matching the early returns in prevRec and nextRec.
        /// </summary>
        public bool AllowPrevRec => _mode == 2;
        public bool AllowNextRec => _mode == 2;
        public bool AllowPrintRec => false;

        //Bussines Logic Stuff
        public bool IsPopupOpen => false;
        public void saveRec() { save(); }
        /// <summary>
        /// Deletes only a loaded record with a positive code in modify mode. A master with
        /// transactions is refused, showing the service's message or a default one when it gives
        /// none. Otherwise the user is asked to confirm, and only a result of 1 deletes; a
        /// successful delete raises RequestClose from the success popup's callback.
        /// </summary>
        public void deleteRec()
        {
            if (_mode != 2)
                return;

            CountryDTO dto = _countryService.getCountryByName(_oldName);
            if (dto == null || dto.Code <= 0)
                return;

            string tranCheckMsg = "";
            bool tranExist = new MasterService().isTranExistForMaster(dto.Code, MasterConstants.COUNTRY_MAST, ref tranCheckMsg);
            if (tranExist)
            {
                PopupService.Instance.ShowError("Cannot Delete", string.IsNullOrEmpty(tranCheckMsg) ? "Transactions exist for this master." : tranCheckMsg);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(MessageBoxType.Attention, "Delete ?", "Delete this master ?", "Yes", "No", (result) =>
            {
                if (result == 1)
                {
                    string msg = "";
                    bool deleted = new MasterService().deleteMasterByCode(dto.Code, ref msg);
                    if (deleted)
                    {
                        PopupService.Instance.ShowSuccess("Deleted", "Deleted successfully.", () =>
                        {
                            RequestClose?.Invoke(this, EventArgs.Empty);
                        });
                    }
                    else
                    {
                        PopupService.Instance.ShowError("Delete Failed", msg);
                    }
                }
            });
        }
        public void quitRec() { }
        public void copyRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName))
                return;
            // Codes from 1 to 999 mark pre-defined masters, which cannot be copied: a code of 5 is
            // refused, while 0 or 1500 go on.
            long preDefCheckCode = Controller.Helpers.MasterHelper.masterName2CodeIfExist(_oldName, _mastType);
            if (preDefCheckCode > 0 && preDefCheckCode < 1000)
            {
                PopupService.Instance.ShowError("Can't Duplicate !", "Pre-defined masters can not be copied.");
                return;
            }
            CountryDTO cfgDto = _countryService.getCountryByName(_oldName);
            if (cfgDto == null) return;

            // A fresh create-mode screen gets this record's values; since its mode is 1, its
            // _oldName and CountryCode stay unset, so saving it creates a new record.
            var createView = new CountryMaster(_mastType, 1);
            var createVm = (CountryMasterViewModel)createView.DataContext;
            createVm.loadFieldsFromDTO(cfgDto);
            NavigationService.Instance.NavigateTo(createView);
        }
        /// <summary>
        /// Asks MasterService for the code before _oldName within this master type and loads that
        /// record by name, which also moves _oldName to it. A code of 0 shows a warning; a code
        /// whose name cannot be found does nothing.
        /// </summary>
        public void prevRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;
            long prevCode = new MasterService().getPrevMaster(_oldName, _mastType);
            if (prevCode != 0)
            {
                string prevName = Controller.Helpers.CommonFnc.masterCode2Name((int)prevCode);
                if (!string.IsNullOrEmpty(prevName))
                {
                    loadFieldsFromDTO(prevName);
                    return;
                }
            }
            else
            {
                PopupService.Instance.ShowWarning("Navigation", "No more previous records.");
            }
        }
        /// <summary>
        /// Mirrors prevRec for the following record, with the same handling of a 0 code and an
        /// unknown name.
        /// </summary>
        public void nextRec()
        {
            if (_mode != 2 || string.IsNullOrEmpty(_oldName)) return;
            long nextCode = new MasterService().getNextMaster(_oldName, _mastType);
            if (nextCode != 0)
            {
                string nextName = Controller.Helpers.CommonFnc.masterCode2Name((int)nextCode);
                if (!string.IsNullOrEmpty(nextName))
                {
                    loadFieldsFromDTO(nextName);
                    return;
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
