/*
 * Edits the GSP user IDs, passwords and provider selections used for e-way bills and e-invoices,
 * at either company level (the static CompSettings) or branch level (a BranchDTO). The constructor
 * loads company values. SetBranchData, if given a branch, replaces them with that branch's values
 * and sets _branchDet, which later decides where SaveCredentials writes. Each user ID and password
 * pair controls whether its validate button is enabled. Validation checks the company GSTIN and
 * GST service authorization through GWSService before the remote credential check. Provider
 * selections are stored as positions in GspList.
 */
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class frmEInvEWBCredViewModel : ViewModelBase
    {
        /// <summary>
        /// Created once in the constructor and shared by the GSTIN, authorization and credential
        /// checks.
        /// </summary>
        private readonly GWSService _gwsService;

        private string _selectedGspEwb;
        private string _selectedGspEInv;
        private string _webtelUserId;
        private string _webtelPassword;
        private string _pinnacleUserId;
        private string _pinnaclePassword;
        private string _titleText;

        /// <summary>
        /// Recomputed by EnableDisableValidateButtons whenever a credential changes.
        /// </summary>
        private bool _isWebtelValidateEnabled;
        private bool _isPinnacleValidateEnabled;

        // Branch detail DTO (null = company-level settings)
        private BranchDTO _branchDet;

        public string SelectedGSPEwb
        {
            get => _selectedGspEwb;
            set => SetProperty(ref _selectedGspEwb, value);
        }

        public string SelectedGSPEInv
        {
            get => _selectedGspEInv;
            set => SetProperty(ref _selectedGspEInv, value);
        }

        public string WebtelUserId
        {
            get => _webtelUserId;
            set
            {
                // SetProperty returns true only on a real change, so button state is recomputed
                // only then. All four credential setters follow this pattern.
                if (SetProperty(ref _webtelUserId, value))
                    EnableDisableValidateButtons();
            }
        }

        public string WebtelPassword
        {
            get => _webtelPassword;
            set
            {
                if (SetProperty(ref _webtelPassword, value))
                    EnableDisableValidateButtons();
            }
        }

        public string PinnacleUserId
        {
            get => _pinnacleUserId;
            set
            {
                if (SetProperty(ref _pinnacleUserId, value))
                    EnableDisableValidateButtons();
            }
        }

        public string PinnaclePassword
        {
            get => _pinnaclePassword;
            set
            {
                if (SetProperty(ref _pinnaclePassword, value))
                    EnableDisableValidateButtons();
            }
        }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public bool IsWebtelValidateEnabled
        {
            get => _isWebtelValidateEnabled;
            set => SetProperty(ref _isWebtelValidateEnabled, value);
        }

        public bool IsPinnacleValidateEnabled
        {
            get => _isPinnacleValidateEnabled;
            set => SetProperty(ref _isPinnacleValidateEnabled, value);
        }

        // ──────────────────────  GSP Dropdown List  ──────────────────────
        public ObservableCollection<string> GspList { get; }

        // ──────────────────────  Commands  ──────────────────────
        public ICommand ValidateWebtelCommand { get; }
        public ICommand ValidatePinnacleCommand { get; }
        public ICommand SaveCommand { get; }

        // ──────────────────────  Constructor  ──────────────────────
        public frmEInvEWBCredViewModel()
        {
            _gwsService = new GWSService();

            TitleText = "GSP Credentials Setup for Auto Generation of E-Way Bill / E-Invoice";

            // Position matters: an entry's index is what gets stored in GSPSelectForEWB and
            // GSPSelectForEInv, and loading reads it back by index. Reordering or inserting
            // entries changes what existing saved values select.
            GspList = new ObservableCollection<string>
            {
                "Select Automatically",
                "Webtel Electrosoft Pvt. Ltd.",
                "Pinnacle Finserv Advisors Pvt. Ltd."
            };

            // The command parameter is ignored, and each lambda calls the matching method
            // directly.
            ValidateWebtelCommand = new RelayCommand(_ => ValidateWebtelCredentials());
            ValidatePinnacleCommand = new RelayCommand(_ => ValidatePinnacleCredentials());
            SaveCommand = new RelayCommand(_ => SaveCredentials());

            LoadFromCompSettings();
            // Sets the button state explicitly, so it is right even if no credential setter
            // reported a change during loading.
            EnableDisableValidateButtons();
        }

        // ──────────────────────  Load from CompSettings  ──────────────────────
        private void LoadFromCompSettings()
        {
            WebtelUserId = CompSettings.EInvoiceWebtelUserName ?? string.Empty;
            WebtelPassword = CompSettings.EInvoiceWebtelPassword ?? string.Empty;
            PinnacleUserId = CompSettings.EInvoiceGSTCafeUserName ?? string.Empty;
            PinnaclePassword = CompSettings.EInvoiceGSTCafePassword ?? string.Empty;

            // Index 0 = "Select Automatically", 1 = Webtel, 2 = Pinnacle
            // So we set SelectedItem from GspList[storedIndex]
            int ewbIdx = CompSettings.GSPSelectForEWB;
            // A stored index outside 0 to Count-1 falls back to entry 0. For example, a stored 5
            // or -1 selects Select Automatically.
            if (ewbIdx >= 0 && ewbIdx < GspList.Count)
                SelectedGSPEwb = GspList[ewbIdx];
            else
                SelectedGSPEwb = GspList[0];

            int invIdx = CompSettings.GSPSelectForEInv;
            if (invIdx >= 0 && invIdx < GspList.Count)
                SelectedGSPEInv = GspList[invIdx];
            else
                SelectedGSPEInv = GspList[0];
        }

        // ──────────────────────  Set Branch Detail  ──────────────────────
        public void SetBranchData(BranchDTO branchDet)
        {
            // The reference is stored before the null check, so passing null makes later saves go
            // to CompSettings while the company values already loaded stay on screen. A non-null
            // branch replaces all four credentials and both selections, using the same
            // out-of-range fallback as the company load.
            _branchDet = branchDet;
            if (_branchDet == null) return;

            WebtelUserId = _branchDet.EInvoiceWebtelUserName ?? string.Empty;
            WebtelPassword = _branchDet.EInvoiceWebtelPassword ?? string.Empty;
            PinnacleUserId = _branchDet.EInvoiceGSTCafeUserName ?? string.Empty;
            PinnaclePassword = _branchDet.EInvoiceGSTCafePassword ?? string.Empty;

            int ewbIdx = _branchDet.GSPSelectForEWB;
            SelectedGSPEwb = ewbIdx >= 0 && ewbIdx < GspList.Count ? GspList[ewbIdx] : GspList[0];

            int invIdx = _branchDet.GSPSelectForEInv;
            SelectedGSPEInv = invIdx >= 0 && invIdx < GspList.Count ? GspList[invIdx] : GspList[0];

            EnableDisableValidateButtons();
        }

        // ──────────────────────  Enable/Disable Validate Buttons  ──────────────────────
        private void EnableDisableValidateButtons()
        {
            // A pair counts as filled only when both values contain non-whitespace text. A user ID
            // with a blank or all-space password leaves that button disabled.
            IsWebtelValidateEnabled = !string.IsNullOrWhiteSpace(WebtelUserId)
                                      && !string.IsNullOrWhiteSpace(WebtelPassword);

            IsPinnacleValidateEnabled = !string.IsNullOrWhiteSpace(PinnacleUserId)
                                        && !string.IsNullOrWhiteSpace(PinnaclePassword);
        }

        // ──────────────────────  Validate GSP credential button  ──────────────────────
        /// <summary>
        /// Checks (1) company GSTIN validity, (2) GST service authorization.
        /// </summary>
        private bool CheckValidateBtn(out string errMsg)
        {
            // Stops at the first failing check and returns its message through errMsg. If
            // authorization fails without a message from the service, fixed text is used instead.
            // errMsg stays empty when both checks pass.
            errMsg = string.Empty;

            // 1. Check if valid GST No.
            if (!_gwsService.CheckForCompanyGSTIN("Invalid GSTIN !!"))
            {
                errMsg = "Invalid GSTIN !!";
                return false;
            }

            // 2. Check for authorization
            var (isAuthorized, authError) = _gwsService.AuthorizeToUseGSTService();
            if (!isAuthorized)
            {
                errMsg = authError ?? "Not authorized to use GST service.";
                return false;
            }

            return true;
        }

        // ──────────────────────  cmdValidateWebtel_Click  ──────────────────────
        private async void ValidateWebtelCredentials()
        {
            // async void lets the command await the remote check. Each missing field gets its own
            // warning before any service call is made.
            if (string.IsNullOrWhiteSpace(WebtelUserId))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter Webtel User ID.");
                return;
            }

            if (string.IsNullOrWhiteSpace(WebtelPassword))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter Webtel Password.");
                return;
            }

            // GSTIN and authorization must both pass before the provider is contacted, and their
            // error message is shown in the popup.
            if (!CheckValidateBtn(out string authErr))
            {
                if (!string.IsNullOrWhiteSpace(authErr))
                    PopupService.Instance.ShowError("Can't Proceed !", authErr);
                return;
            }

            // The trimmed values are sent. The numeric first argument is 3 here and 4 in
            // ValidatePinnacleCredentials.
            var (success, error, invalidCredentials) = await _gwsService.ValidateGSPCredentials(
                3,
                WebtelUserId.Trim(),
                WebtelPassword.Trim());

            if (success)
            {
                PopupService.Instance.ShowSuccess(
                        "Valid Data !!",
                        "GSP Credentials Validated Successfully");
            }
            else if (!invalidCredentials)   // Don't show this error
            {
                // When the service sets invalidCredentials, no popup is shown here. Only other
                // failures show the service's error text.
                PopupService.Instance.ShowError(
                        "Invalid Data !!",
                        "GSP Credentials can not be validated. Reason : " + error);
            }
        }

        // ──────────────────────  cmdValidatePinnacle_Click  ──────────────────────
        private async void ValidatePinnacleCredentials()
        {
            if (string.IsNullOrWhiteSpace(PinnacleUserId))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter Pinnacle User ID.");
                return;
            }

            if (string.IsNullOrWhiteSpace(PinnaclePassword))
            {
                PopupService.Instance.ShowWarning("Validation Error", "Please enter Pinnacle Password.");
                return;
            }

            if (!CheckValidateBtn(out string authErr))
            {
                if (!string.IsNullOrWhiteSpace(authErr))
                    PopupService.Instance.ShowError("Can't Proceed !", authErr);
                return;
            }

            // The third result is discarded, so unlike ValidateWebtelCredentials, every failure
            // shows the error popup.
            var (success, error, _) = await _gwsService.ValidateGSPCredentials(
                4,
                PinnacleUserId.Trim(),
                PinnaclePassword.Trim());

            if (success)
            {
                PopupService.Instance.ShowSuccess(
                        "Valid Data !!",
                        "GSP Credentials Validated Successfully");
            }
            else
            {
                PopupService.Instance.ShowError(
                        "Invalid Data !!",
                        "GSP Credentials can not be validated. Reason : " + error);
            }
        }

        // ──────────────────────  Save Credentials  ──────────────────────
        private void SaveCredentials()
        {
            // The dropdown index maps: 0=Auto (stored 0), 1=Webtel (stored 1), 2=Pinnacle (stored 2)
            // So the stored value = IndexOf in GspList (direct index)
            int ewbIndex = GspList.IndexOf(SelectedGSPEwb);
            // IndexOf returns -1 for a null or unlisted selection, and the guards below then keep
            // the previously stored index instead of writing -1.
            int invIndex = GspList.IndexOf(SelectedGSPEInv);

            // A non-null _branchDet sends the values into that branch object, and null sends them
            // into the static CompSettings. Credentials are trimmed in both cases, and null
            // becomes an empty string.
            if (_branchDet != null)
            {
                // Branch level save
                _branchDet.EInvoiceWebtelUserName = WebtelUserId?.Trim() ?? string.Empty;
                _branchDet.EInvoiceWebtelPassword = WebtelPassword?.Trim() ?? string.Empty;
                _branchDet.EInvoiceGSTCafeUserName = PinnacleUserId?.Trim() ?? string.Empty;
                _branchDet.EInvoiceGSTCafePassword = PinnaclePassword?.Trim() ?? string.Empty;
                if (ewbIndex >= 0) _branchDet.GSPSelectForEWB = ewbIndex;
                if (invIndex >= 0) _branchDet.GSPSelectForEInv = invIndex;
            }
            else
            {
                // Company level save → CompSettings static
                CompSettings.EInvoiceWebtelUserName = WebtelUserId?.Trim() ?? string.Empty;
                CompSettings.EInvoiceWebtelPassword = WebtelPassword?.Trim() ?? string.Empty;
                CompSettings.EInvoiceGSTCafeUserName = PinnacleUserId?.Trim() ?? string.Empty;
                CompSettings.EInvoiceGSTCafePassword = PinnaclePassword?.Trim() ?? string.Empty;
                if (ewbIndex >= 0) CompSettings.GSPSelectForEWB = ewbIndex;
                if (invIndex >= 0) CompSettings.GSPSelectForEInv = invIndex;
            }

            // Raised only after all four credentials and any valid selections have been written to
            // the chosen target.
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler RequestClose;
    }
}
