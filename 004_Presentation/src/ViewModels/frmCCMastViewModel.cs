/*
 * Backs a WPF form that creates or modifies one cost centre master and, in modify mode, can delete
 * it. The constructor picks the mode, loads the existing record for modify and asks whether the
 * opening balance may be edited. Saving runs a fixed chain: permission check, field validation,
 * two questions about other financial years, master series tagging, the account-wise opening
 * balance popup (modify only), then a DTO built from all state goes to the service. Popups sit in
 * an in-form overlay, and OpenPopupModal blocks the caller in a nested dispatcher loop until
 * ClosePopup fires. The shared _isShowingMessage flag keeps overlapping message boxes from
 * stacking.
 */
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Window = System.Windows.Window;
using Domain.Users.Policies;

namespace Presentation.ViewModels
{
    public class frmCCMastViewModel : ViewModelBase, IKeyHandler
    {
        /// <summary>
        /// Form mode: 1 means create, 2 means modify, and the title, loading, saving and deletion
        /// all branch on it.
        /// </summary>
        private readonly int _mode;
        /// <summary>
        /// Name the record was opened under; modify-mode saves, name-uniqueness checks and deletion
        /// look the master up by it, not by the edited Name.
        /// </summary>
        private readonly string _oldName;
        private readonly short _masterType = MasterConstants.CC_MAST;
        private readonly MasterValidatorService _validator = new MasterValidatorService();
        private readonly CCMastService _ccService = new CCMastService();

        /// <summary>
        /// Alias and group as loaded; validateAlias checks uniqueness against the old alias, and
        /// showMasterSeriesGroup and askChangeGrpName detect a group change by comparing against
        /// the old group.
        /// </summary>
        private string _oldAlias = "";
        private string _oldGroupName = "";

        /// <summary>
        /// Record code from the loaded DTO, 0 in create mode; codes from 1 to 999 get the
        /// predefined-master handling in askChangeName and askChangeGrpName.
        /// </summary>
        private int _code;
        private bool _changeNameInOtherFY;
        private bool _changeGrpNameInOtherFY;
        private bool _masterBlocked;
        private string _blockedNotes;
        private bool _masterDeactive;
        /// <summary>
        /// True while a validation, success or error message is on screen; new messages are dropped
        /// until its close callback resets it.
        /// </summary>
        private bool _isShowingMessage;
        /// <summary>
        /// Once set, every validate method returns true at once, so Leave-triggered checks can't
        /// raise messages while the form is being left.
        /// </summary>
        private bool _suppressValidation;
        public bool SuppressValidation { get { return _suppressValidation; } set { _suppressValidation = value; } }

        public event EventHandler RequestClose;
        public event EventHandler RequestFocusName;
        public event EventHandler RequestFocusGroup;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ICommand SaveCommand { get; }
        private string _titleText;
        public string TitleText
        {
            get { return _titleText; }
            set
            {
                // SetProperty returns true only when the value changed, so the top bar title is
                // rewritten only on a real change.
                if (SetProperty(ref _titleText, value) && TopMenu != null && TopMenu.Count > 0)
                    TopMenu[0].TitleText = value;
            }
        }

        // Fields 
        private string _name = "";
        private string _alias = "";
        private string _groupName = "";
        private string _opBal = "0.00";
        private string _drCr = "D";
        private bool _canChangeOpBal = true;
        private string _opBalCantChangeMsg = "";
        private string _masterSeriesGroupCol = "";
        private List<CCOpBalDTO> _ccOpBalCol = new List<CCOpBalDTO>();
        private object _currentPopupPage;
        private bool _isPopupOpenOverlay;
        private Action _onPopupClosed;
        private AddressDTO _addressDTO;
        private bool _optionalFieldsConfirmed;
        private bool _inAccWiseOpBal;
        private bool _inGroupCommitPopups;
        private bool _keyPressed;
        private bool _isUserDetailsVisible;
        private string _userDetailsText = "";
        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }
        public string Alias { get { return _alias; } set { SetProperty(ref _alias, value); } }
        public string GroupName { get { return _groupName; } set { SetProperty(ref _groupName, value); } }
        public string OpBal { get { return _opBal; } set { SetProperty(ref _opBal, value); } }
        public string DrCr { get { return _drCr; } set { SetProperty(ref _drCr, value); } }
        public bool CanChangeOpBal { get { return _canChangeOpBal; } set { SetProperty(ref _canChangeOpBal, value); } }
        public string OpBalCantChangeMsg { get { return _opBalCantChangeMsg; } set { SetProperty(ref _opBalCantChangeMsg, value); } }


        /// <summary>
        /// Mode 2 loads the record first, so the opening-balance permission lookup runs after any
        /// loaded values are in place.
        /// </summary>
        public frmCCMastViewModel(int mode, string oldName = "")
        {
            _mode = mode;
            _oldName = oldName ?? "";

            // Ctrl-style saves via saveRec and this command both end up in save.
            SaveCommand = new RelayCommand(save);
            initializeTopMenu();

            TitleText = _mode == 1 ? "Create Cost Centre" : "Modify Cost Centre";

            if (_mode == 2)
                loadFieldsFromDTO(_oldName);

            string opBalMsg;
            // The helper also hands back the reason text; it is shown only when editing is
            // refused, otherwise the message is cleared.
            CanChangeOpBal = Controller.Helpers.CommonFnc.CanChangeOpBal(_masterType, out opBalMsg);
            OpBalCantChangeMsg = CanChangeOpBal ? "" : opBalMsg;
        }

        /// <summary>
        /// Parameterless form, such as for XAML, opens in create mode with no old name.
        /// </summary>
        public frmCCMastViewModel() : this(mode: 1, oldName: "") { }

        private void initializeTopMenu()
        {
            // One menu item; TitleText later writes through to index 0 of this collection.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText        = _mode == 1 ? "Create Cost Centre" : "Modify Cost Centre",
                    UsedForListing   = false,
                    StarSource       = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource= ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource    = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand      = new RelayCommand(_ => backCmd()),
                }
            };
        }

        // Local popup
        public object CurrentPopupPage
        {
            // The view shows this object inside its overlay while IsPopupOpen is true.
            get { return _currentPopupPage; }
            set { SetProperty(ref _currentPopupPage, value); }
        }

        public bool IsPopupOpen
        {
            get { return _isPopupOpenOverlay; }
            set { SetProperty(ref _isPopupOpenOverlay, value); }
        }

        public void ClosePopup()
        {
            // The callback is taken and cleared before it runs, so a ClosePopup made from inside
            // the callback finds nothing and won't run it twice.
            IsPopupOpen = false;
            CurrentPopupPage = null;
            var cb = _onPopupClosed;
            _onPopupClosed = null;
            cb?.Invoke();
        }

        public void OpenPopup(object page, Action onClose = null)
        {
            // Replaces any previous close callback; only the latest popup's callback fires.
            _onPopupClosed = onClose;
            CurrentPopupPage = page;
            IsPopupOpen = true;
        }

        public TResult OpenPopupModal<TResult>(object page, Func<TResult> getResult)
        {
            // Returns default(TResult) if the frame somehow exits without the close callback
            // having run.
            TResult result = default(TResult);
            
            var frame = new System.Windows.Threading.DispatcherFrame();
            
            // The close callback reads the result first and only then lets the nested loop finish,
            // so the value is set before PushFrame returns.
            OpenPopup(page, () => {
                result = getResult();
                frame.Continue = false;
            });

            // A synchronous Invoke at Render priority lets pending layout and rendering run, so
            // the overlay is drawn before the caller blocks.
            System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => { }));
            
            // Runs a nested message loop; UI input keeps working, but this method returns only
            // after ClosePopup triggers the callback above.
            System.Windows.Threading.Dispatcher.PushFrame(frame);
            return result;
        }

        // Master series 
        public string MasterSeriesGroupCol
        {
            get { return _masterSeriesGroupCol; }
            set { SetProperty(ref _masterSeriesGroupCol, value); }
        }

        /// <summary>
        /// Return value gates the save: true lets it continue, false (the tagging popup cancelled)
        /// stops it; disabled settings and failing lookups all count as true.
        /// </summary>
        private bool showMasterSeriesGroup()
        {
            if (!CompSettings.EnableMasterSeriesGroup)
                return true;

            try
            {
                // Any exception from this check is treated as tagging disabled, so the save is not
                // blocked.
                if (!BusyObj.os.IfMasterSeriesTaggingEnableInMasterType(_masterType))
                    return true;
            }
            catch { return true; }

            long grpCode;
            try { grpCode = BusyObj.ms.GetMasterSeriesGrpCodeForCurUser(); }
            catch { grpCode = 0; }

            // A non-zero group code for the current user fixes the tagging with no popup; create
            // mode fills the names from that tag, and modify mode keeps what was loaded.
            if (grpCode != 0)
            {
                if (_mode == 1)
                    MasterSeriesGroupCol = seriesNameStrFromCol(tryGetCol(() => BusyObj.ms.TagMasterSeriesGrpCodeForCurUser()));
                return true;
            }

            // Modify mode only: when the parent group differs from the loaded one, the series list
            // is refilled from the new group's master series before the popup opens.
            bool groupChanged = (_mode == 2 &&
                                 CommonFunctions.CompareStr(_oldGroupName, GroupName, false) != 0);
            if (groupChanged)
            {
                bool anySingleGrp;
                try { anySingleGrp = BusyObj.os.IfMasterSeriesTaggingEnableInMasterType(MasterConstants.CCGRP_MAST); }
                catch { anySingleGrp = false; }

                if (anySingleGrp)
                {
                    long grpCodeN = MasterHelper.masterName2CodeIfExist(GroupName?.Trim(), MasterConstants.CCGRP_MAST);
                    MasterSeriesGroupCol = seriesNameStrFromCol(tryGetCol(() => BusyObj.ms.GetAllMasterSeriesGrpColByMasterCode(grpCodeN, (short)3)));
                }
            }

            FrmTagMasterSeries popup;
            // If the popup can't be built or has no expected view model, tagging is skipped and
            // saving goes on.
            try { popup = new FrmTagMasterSeries(3); }
            catch { return true; }
            var pageVm = popup.DataContext as FrmTagMasterSeriesViewModel;
            if (pageVm == null) return true;

            pageVm.populateFromAccCatCol(MasterSeriesGroupCol);
            popup.reloadGridFromViewModel();

            bool isConfirmed = false;
            // Only a save result copies the popup's list back; any close ends the modal loop
            // through ClosePopup.
            pageVm.RequestClose += (s, e) =>
            {
                if (e.IsSaved)
                {
                    MasterSeriesGroupCol = pageVm.getAccCatCol();
                    isConfirmed = true;
                }
                ClosePopup();
            };

            return OpenPopupModal(popup, () => isConfirmed);
        }

        /// <summary>
        /// Turns a series code collection into a ';'-joined name list. It indexes from 1 to Count,
        /// so it expects 1-based indexing. Codes with no name are skipped, e.g. codes naming
        /// "North" and "South" plus one unknown give "North;South". Any exception makes the whole
        /// result "".
        /// </summary>
        private static string seriesNameStrFromCol(dynamic col)
        {
            if (col == null) return "";
            List<string> names = new List<string>();
            try
            {
                int cnt = (int)col.Count;
                for (int i = 1; i <= cnt; i++)
                {
                    string name = MasterHelper.masterCode2NameIfExist(System.Convert.ToInt64(col[i]));
                    if (!string.IsNullOrWhiteSpace(name))
                        names.Add(name);
                }
            }
            catch { return ""; }
            return string.Join(";", names);
        }

        /// <summary>
        /// Wraps a lookup so a throwing call yields null, which seriesNameStrFromCol turns into "".
        /// </summary>
        private static object tryGetCol(Func<object> get)
        { try { return get(); } catch { return null; } }

        // Optional fields 
        private void showOptionalFields()
        {

            // Once confirmed the popup isn't shown again; loading a record or clearing the form
            // resets the flag.
            if (_optionalFieldsConfirmed)
                return;

            try
            {
                var svc = new MastConfigService();
                var mastConfig = svc.Load((int)_masterType);
                // No config or zero configured fields means nothing to show.
                if (mastConfig == null || mastConfig.NoOfFld == 0)
                    return;

                if (_addressDTO == null)
                    _addressDTO = new AddressDTO();

                string masterName = Name?.Trim();
                var page = OptionalFieldsViewModel.getMastOFInfo(_masterType, mastConfig, _addressDTO,
                                                                  masterName,
                                                                  (AddressDTO updated) =>
                                                                  {
                                                                      // The popup's save callback swaps in the edited
                                                                      // address and marks the fields confirmed.
                                                                      _addressDTO = updated;
                                                                      _optionalFieldsConfirmed = true;
                                                                  });
                if (page == null)
                    return;

                if (page.DataContext is OptionalFieldsViewModel vm)
                    vm.CloseRequested += (s, e) =>
                    {
                        // Any close also counts as confirmed, so a dismissed popup won't reopen on
                        // the next group commit.
                        _optionalFieldsConfirmed = true;
                        ClosePopup();
                    };

                // Blocks until the popup closes; the returned flag is not used here.
                OpenPopupModal(page, () => _optionalFieldsConfirmed);
            }
            catch (Exception ex)
            {
                // Errors end up in a message instead of propagating, so a broken configuration
                // doesn't abort the save chain.
                PopupService.Instance.ShowError("Error", "Error opening Optional Fields: " + ex.Message);
            }
        }

        //Acc-wise op-bal popup.
        private void showAccWiseOpBal()
        {
            // Runs only when the company keeps account-wise cost centre balances.
            if (!CompSettings.MaintainCCAccWiseOpBal)
                return;

            // Re-entry guard: a nested call during the modal popup returns at once, and finally
            // clears the flag even if the popup throws.
            if (_inAccWiseOpBal)
                return;               
            _inAccWiseOpBal = true;
            try
            {
                openAccWiseOpBalCore();
            }
            finally
            {
                _inAccWiseOpBal = false;
            }
        }

        private void openAccWiseOpBalCore()
        {            
            // Old total of the per-account rows, used below to decide whether the net balance
            // moved.
            double oldSum = 0.0;
            foreach (var row in _ccOpBalCol)
                oldSum += row?.CCOpBal ?? 0.0;

            //Instantiate and open the popup.
            var page = new FrmCCAccOpBals();
            page.SetData(Name?.Trim(), _ccOpBalCol);

            // Any close of the popup ends the modal loop; EntryDone decides whether the rows are
            // taken.
            page.ViewModel.RequestClose += (s, e) => ClosePopup();

            bool done = OpenPopupModal(page, () => page.EntryDone);
            // A cancelled popup keeps the previous rows and balance.
            if (!done) return;

            //Read the working set and derive the new net.
            _ccOpBalCol = page.GetData() ?? new List<CCOpBalDTO>();

            double newSum = 0.0;
            foreach (var row in _ccOpBalCol)
                newSum += row?.CCOpBal ?? 0.0;

            // An unparseable OpBal counts as 0; .005 is half of the smallest two-decimal step, so
            // a value that prints as 0.00 counts as zero.
            bool wasZeroPlain = Math.Abs(double.TryParse(OpBal, out var o) ? o : 0.0) < .005;

            bool changed = Math.Abs(oldSum - newSum) >= .005;
            //Entering rows on a master that previously had a plain (no per-acc)
            //Opening Balance should also push the net.
            if ((wasZeroPlain || changed) && CanChangeOpBal)
            {
                // The sign becomes the Dr/Cr flag: rows of 100 and -250 give newSum -150, so OpBal
                // "150.00" and DrCr "D"; a sum of exactly 0 gives "0.00" and "C". Nothing is
                // written when opening balance editing is refused.
                OpBal = Math.Abs(newSum).ToString("0.00");
                DrCr = newSum < 0 ? "D" : "C";
            }
        }

        // Validation 
        public bool validateName()
        {
            // Returns false after queuing a message; the message may be dropped if another is
            // already showing, but the result still stops the caller.
            if (_suppressValidation) return true;

            if (string.IsNullOrWhiteSpace(Name))
            { showValidationMessage("Cost Centre Name cannot be blank."); return false; }

            string msg;
            // The validator's own message is ignored and a fixed duplicate-name text is shown;
            // _oldName lets an unchanged name pass in modify mode.
            if (!_validator.validateMasterName(_masterType, Name, _oldName, _mode, 0L, out msg, "Name"))
            { showValidationMessage("Cost Centre Name already exists."); return false; }

            return true;
        }

        public bool validateAlias()
        {
            if (_suppressValidation) return true;
            // With no name yet, the alias isn't checked, so validateName reports the blank name
            // first.
            if (string.IsNullOrWhiteSpace(Name)) return true;

            if (!string.IsNullOrWhiteSpace(Alias))
            {
                // Equality here ignores case, so "North" and "NORTH" clash; the alias is cleared
                // so the user re-enters it.
                if (string.Equals(Alias, Name, StringComparison.OrdinalIgnoreCase))
                { showValidationMessage("Cost Centre Name and Alias cannot be the same."); Alias = ""; return false; }

                string msg;
                if (!_validator.validateMasterName(_masterType, Alias, _oldAlias, _mode, 0L, out msg, "Name"))
                { showValidationMessage("Alias already exists."); return false; }
            }
            return true;
        }

        /// <summary>
        /// showMessage lets silent checks skip messages; openAccWiseOpBal makes a valid group
        /// commit open the account-wise balance and optional field popups.
        /// </summary>
        public bool validateGroup(bool showMessage, bool openAccWiseOpBal = false)
        {
            if (_suppressValidation) return true;

            if (string.IsNullOrWhiteSpace(GroupName))
            {
                if (showMessage)
                    showValidationMessage("Parent Group cannot be blank.",
                        () => RequestFocusGroup?.Invoke(this, EventArgs.Empty));
                return false;
            }

            // A group is accepted only if it resolves to a positive code among cost centre group
            // masters.
            if (MasterHelper.masterName2CodeIfExist(GroupName, MasterConstants.CCGRP_MAST) <= 0)
            {
                if (showMessage)
                    showValidationMessage("Invalid Parent Group name.",
                        () => RequestFocusGroup?.Invoke(this, EventArgs.Empty));
                return false;
            }

            // _inGroupCommitPopups stops a nested validateGroup, fired while these popups are
            // open, from opening them again.
            if (openAccWiseOpBal && !_inGroupCommitPopups)
            {
                _inGroupCommitPopups = true;
                try
                {
                    // Balance rows come before optional fields; each popup blocks until closed.
                    showAccWiseOpBal();   
                    showOptionalFields(); 
                }
                finally { _inGroupCommitPopups = false; }
            }

            return true;
        }

        /// <summary>
        /// Order matters: name, then group, then alias, and the first failure stops the rest, so
        /// only one message appears.
        /// </summary>
        private bool validateInputs()
        {
            if (!validateName()) return false;

            // Group is checked without the popups here; during save the account-wise popup is
            // opened separately.
            if (!validateGroup(true, openAccWiseOpBal: false)) return false;

            if (!validateAlias()) return false;

            return true;
        }

        private void showValidationMessage(string message, Action onClose = null)
        {
            // A message raised while another is open is dropped without its onClose callback.
            if (_isShowingMessage)
            {
                return;
            }
            
            _isShowingMessage = true;
            
            PopupService.Instance.ShowWarning("Validation Error", message, () =>
            {
                // The flag clears only when the user dismisses the box, before the focus callback
                // runs.
                _isShowingMessage = false;
                onClose?.Invoke();
            });
        }

        // Confirmations 
        private bool askChangeName()
        {
            // No question is needed when the name is unchanged, the form is in create mode, or
            // there are no other financial years; the flag is then false.
            if (CommonFunctions.CompareStr(_oldName, Name, false) == 0 || _mode != 2 ||
                !new CompanyService().checkIfOtherFinYearsExist())
            { _changeNameInOtherFY = false; return true; }

            // Codes 1 to 999 are handled as predefined: the change is forced into other years,
            // with an information box.
            if (_code > 0 && _code < 1000)
            {
                _changeNameInOtherFY = true;
                PopupService.Instance.ShowInfo("Name Change Will Be Reflected!",
                    "You have changed the name of this master. Since it is a predefined master, this change will be reflected compulsorily in other financial years also.");
                return true;
            }

            // Declining aborts the save, because save stops on a false return.
            if (!PopupService.Instance.ToChangeName(
                    "Name of this master has been changed. Do you want this change to be reflected in other financial years also?",
                    "Reflect Name Change?"))
            { _changeNameInOtherFY = false; return false; }

            _changeNameInOtherFY = true;
            return true;
        }

        private bool askChangeGrpName()
        {
            // Same rules as askChangeName, applied to the parent group name.
            if (CommonFunctions.CompareStr(_oldGroupName, GroupName, false) == 0 || _mode != 2 ||
                !new CompanyService().checkIfOtherFinYearsExist())
            { _changeGrpNameInOtherFY = false; return true; }

            if (_code > 0 && _code < 1000)
            {
                _changeGrpNameInOtherFY = true;
                PopupService.Instance.ShowInfo("Group Name Change Will Be Reflected!",
                    "You have changed the group name of this master. Since it is a predefined master, this change will be reflected compulsorily in other financial years also.");
                return true;
            }

            if (!PopupService.Instance.ToChangeName(
                    "Group Name of this master has been changed. Do you want this change to be reflected in other financial years also?",
                    "Reflect Group Name Change?"))
            { _changeGrpNameInOtherFY = false; return false; }

            _changeGrpNameInOtherFY = true;
            return true;
        }

        // Save 
        private void save(object obj)
        {
            //Permission check
            if (_mode == 1 && !MasterPolicy.canCreate((int)_masterType)())
            {
                // The policy call returns a delegate that must be invoked for the answer; create
                // and modify check separate rights.
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to create this master.");
                return;
            }

            if (_mode == 2 && !MasterPolicy.canModify((int)_masterType)())
            {
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to modify this master.");
                return;
            }

            // Each step can stop the save; the year-change questions run before master series
            // tagging so that their answers are fixed before any popup.
            if (!validateInputs()) return;
            if (!askChangeName()) return;
            if (!askChangeGrpName()) return;
            if (!showMasterSeriesGroup()) return;

            // In create mode the account-wise popup comes from the group commit in validateGroup;
            // modify mode opens it here so rows can be reviewed before saving.
            if (_mode == 2)
                showAccWiseOpBal();

            CCMastDTO dto = populateDTO();
            string errMsg = "";
            // Modify passes the old name so the service can find the row even if the name changed.
            bool ok = _mode == 1
                ? _ccService.saveCCMaster(dto, ref errMsg)
                : _ccService.modifyCCMaster(_masterType, _oldName, dto, ref errMsg);

            if (ok)
            {
                // If a message is still open, the success handling is skipped so popups don't
                // stack.
                if (_isShowingMessage) return;
                _isShowingMessage = true;

                if (_mode == 2)
                {
                    //Edit mode: show success popup then navigate back on dismiss.
                    _suppressValidation = true;
                    // Validation stays suppressed and _isShowingMessage stays set until the box
                    // closes, then backCmd leaves the form.
                    PopupService.Instance.ShowSuccess("Success",
                        "Cost Centre modified successfully!",
                        () =>
                        {
                            _isShowingMessage = false;
                            backCmd();
                        });
                }
                else
                {
                    // Create mode resets the flag at once; on dismissal the fields are cleared and
                    // focus goes back to Name for the next entry.
                    _isShowingMessage = false;
                    PopupService.Instance.ShowSuccess("Success", "Cost Centre saved successfully!",
                        () =>
                        {
                            clearFields();
                            RequestFocusName?.Invoke(this, EventArgs.Empty);
                        });
                }
            }
            else
            {
                // Failure text includes the service's errMsg; the flag resets when the error box
                // closes.
                if (_isShowingMessage) return;

                _isShowingMessage = true;
                PopupService.Instance.ShowError("Error", "Failed to save Cost Centre: " + errMsg,
                                                        () => _isShowingMessage = false);
            }
        }

        private CCMastDTO populateDTO()
        {
            // OpBal is stored unsigned, so the sign comes from DrCr: "150.00" with "D" gives -150,
            // with "C" gives 150; unparseable text gives 0.
            double magnitude = double.TryParse(OpBal, out double _) ? Math.Abs(double.Parse(OpBal)) : 0.0;
            double opBalSigned = string.Equals(DrCr, "C", StringComparison.OrdinalIgnoreCase)
                                 ? magnitude : -magnitude;

            // PrintName repeats the trimmed Name, and a null row list becomes an empty one.
            return new CCMastDTO
            {
                MasterType = _masterType,
                Code = _code,
                Name = Name?.Trim(),
                Alias = Alias?.Trim(),
                PrintName = Name?.Trim(),
                ParentGroup = GroupName?.Trim(),
                OPBal = opBalSigned,
                MasterBlocked = _masterBlocked,
                BlockedNotes = _blockedNotes,
                MasterDeactive = _masterDeactive,
                ChangeNameInOtherFY = _changeNameInOtherFY,
                ChangeGrpNameInOtherFY = _changeGrpNameInOtherFY,
                MasterSeriesGroup = MasterSeriesGroupCol,
                Address = _addressDTO,
                CCOpBalCol = _ccOpBalCol ?? new List<CCOpBalDTO>(),
            };
        }

        // Load 
        public void loadFieldsFromDTO(string name)
        {
            // A missing record leaves every field at its create-mode default.
            var dto = _ccService.getCCMasterByName(_masterType, name);
            if (dto == null) return;

            updateUserDetailsLabel(dto);

            _oldAlias = dto.Alias;
            _oldGroupName = dto.ParentGroup ?? "";

            _code = dto.Code;
            _masterBlocked = dto.MasterBlocked;
            _blockedNotes = dto.BlockedNotes;
            _masterDeactive = dto.MasterDeactive;
            // Hidden state is copied before the bound properties so that property change handlers
            // see a full record.
            _ccOpBalCol = dto.CCOpBalCol ?? new List<CCOpBalDTO>();
            MasterSeriesGroupCol = dto.MasterSeriesGroup ?? "";
            _addressDTO = dto.Address;
            // Resetting this lets optional fields reopen for the loaded record.
            _optionalFieldsConfirmed = false;

            Name = dto.Name;
            Alias = dto.Alias;
            GroupName = dto.ParentGroup;
            // Inverse of populateDTO: -150 loads as "150.00" with "D", 150 as "C", and 0 as "0.00"
            // with "D".
            OpBal = Math.Abs(dto.OPBal).ToString("0.00");
            DrCr = dto.OPBal > 0 ? "C" : "D";
        }

        // Reset / clear 
        private void clearFields()
        {
            // The parent group is kept, so consecutive entries under one group needn't retype it.
            Name = string.Empty;
            Alias = string.Empty;
            OpBal = "0.00";
            DrCr = "D";
            MasterSeriesGroupCol = "";
            // Address, confirmation and balance rows go back to empty so the next master starts
            // fresh.
            _addressDTO = null;
            _optionalFieldsConfirmed = false;
            _ccOpBalCol = new List<CCOpBalDTO>();
        }

        private void backCmd()
        {
            // Suppress validation so the destination form never blocks on
            // Leave events during or after the back-navigation.
            _suppressValidation = true;

            // Navigation is queued at Background priority so the current event handling finishes
            // before the view is swapped.
            System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
            {
                if (NavigationService.Instance.CanGoBack)
                    NavigationService.Instance.GoBack();
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        #region IKeyHandler

        public string FormTag { get { return "MASTER"; } }
        public int FormState { get { return 0; } }
        /// <summary>
        /// Any mode other than 2 reports create input mode.
        /// </summary>
        int IKeyHandler.InputMode => _mode != 2 ? 1 : 2;
        public bool KeyPressed { get { return _keyPressed; } set { _keyPressed = value; } }
        public bool AllowCopyRec { get { return false; } }
        public bool AllowPrevRec { get { return false; } }
        public bool AllowNextRec { get { return false; } }
        public bool AllowPrintRec { get { return false; } }

        /// <summary>
        /// Keyboard save goes through the same checks as the Save command.
        /// </summary>
        public void saveRec() { save(null); }

        public void deleteRec()
        { 
            //Permission check
            if (!MasterPolicy.canDelete((int)_masterType)())
            {
                // The delete right is checked before the mode check, so even create mode reports
                // the refusal.
                PopupService.Instance.ShowError("Can't Proceed !!", "You are not allowed to delete this master.");
                return;
            }
            if (_mode != 2) return;

            // The code is looked up by the loaded name, not the edited one.
            long code = Controller.Helpers.MasterHelper.masterName2CodeIfExist(_oldName, (int)_masterType);
            if (code <= 0) return;

            // Codes below 1000 are refused as predefined masters.
            if (code < 1000)
            {
                PopupService.Instance.ShowError("Cannot Delete", "It is a pre-defined master and cannot be deleted.");
                return;
            }

            string errMsg = "";
            var svc = new Controller.Services.MasterService();

            // Deletion is refused when transactions exist; the service's text is used when it
            // gives one.
            if (svc.isTranExistForMaster((int)code, (int)_masterType, ref errMsg))
            {
                PopupService.Instance.ShowError("Cannot Delete",
                    string.IsNullOrEmpty(errMsg) ? "Transactions exist for this master." : errMsg);
                return;
            }

            PopupService.Instance.ShowMessageWithResult(
                MessageBoxType.Attention,
                "Delete ?", "Delete this Cost Centre ?",
                "Yes", "No",
                result =>
                {
                    // Only a result of 1 deletes; on success the form closes through RequestClose
                    // after the message is dismissed.
                    if (result != 1) return;
                    string msg = "";
                    if (new Controller.Services.MasterService().deleteMasterByCode((int)code, ref msg))
                        PopupService.Instance.ShowSuccess("Deleted", "Cost Centre deleted successfully.",
                            () => RequestClose?.Invoke(this, EventArgs.Empty));
                    else
                        PopupService.Instance.ShowError("Delete Failed", msg);
                });
        }
        public void quitRec() { }
        public void copyRec() { }
        public void prevRec() { }
        public void nextRec() { }
        public void printRec() { }

        public string UserDetailsText
        {
            get => _userDetailsText;
            set { _userDetailsText = value; OnPropertyChanged(nameof(UserDetailsText)); }
        }

        public bool IsUserDetailsVisible
        {
            get => _isUserDetailsVisible;
            set { _isUserDetailsVisible = value; OnPropertyChanged(nameof(IsUserDetailsVisible)); }
        }

        /// <summary>
        /// Create mode has no approval details, so the label is empty and hidden; modify mode shows
        /// the caption only when it isn't empty.
        /// </summary>
        private void updateUserDetailsLabel(CCMastDTO dto)
        {
            string label = _mode == 2
                ? StdModule.getCheckListAndApprovalInLabelCaption(dto?.ApprovalDetails, false)
                : "";
            UserDetailsText = label;
            IsUserDetailsVisible = !string.IsNullOrEmpty(label);
        }

        #endregion
    }
}
