/*
 * Backs the digital-signature certificate settings, shown either as a page or as a popup. On
 * construction it fills the certificate name list from the XML that DSCServices returns, then
 * applies the saved name, password and search text from CompSettings. OK requires a name and a
 * password and asks DSCServices to verify the PIN. Only a verified PIN raises RequestClose with a
 * true flag, while closing through the popup's close icon raises it with false and the current
 * values.
 */
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;


namespace Presentation.ViewModels
{
    public class Config_DSCViewModel : ViewModelBase
    {
        // Popup properties
        private bool _isPopupMode;
        private string _titleText; 
    private string _selectedDSCVendor;
        private string _selectedDSCName;
        private string _password;
        private string _searchString;

        public bool IsPopupMode
        {
            get => _isPopupMode;
            set => SetProperty(ref _isPopupMode, value);
        }

        public event EventHandler<DSCConfigResultEventArgs> RequestClose;
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string SelectedDSCVendor
        {
            get => _selectedDSCVendor;
            set => SetProperty(ref _selectedDSCVendor, value);
        }

        public string SelectedDSCName
        {
            get => _selectedDSCName;
            set => SetProperty(ref _selectedDSCName, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public string SearchString
        {
            get => _searchString;
            set => SetProperty(ref _searchString, value);
        }

        public ObservableCollection<string> DSCVendorList { get; private set; }
        public ObservableCollection<string> DSCNameList { get; private set; }

        public ICommand OkCommand { get; }

        public Config_DSCViewModel(bool isPopupMode = false)
        {
            // Written straight to the field because nothing is bound yet; the same constructor
            // argument decides below whether the top bar is reshaped.
            _isPopupMode = isPopupMode;
            TitleText = "DSC Configuration"; 
            OkCommand = new RelayCommand(_ => saveDSCConfig());

            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel> {
                new TopBarMenuMasterViewModel { 
                    TitleText = "DSC Configuration",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png")
                }
            };

            // Order matters: TopMenu must exist before configureForPopupMode edits TopMenu[0], and
            // the name list is filled before the saved name is selected.
            if (isPopupMode) configureForPopupMode();
            loadDSCVendors();
            loadDSCNames();
            loadSavedDSCConfig();
        }

        private void loadSavedDSCConfig()
        {
            SelectedDSCName = Controller.Constants.CompSettings.DSCName;
            Password = Controller.Constants.CompSettings.DSCPwd;
            // An empty stored search text falls back to the fixed default shown. The vendor is set
            // to "BUSY", the one entry that loadDSCVendors adds.
            SearchString = !string.IsNullOrEmpty(Controller.Constants.CompSettings.DSCSearchText) 
                            ? Controller.Constants.CompSettings.DSCSearchText 
                            : "Authori";
            SelectedDSCVendor = "BUSY"; 
        }

        private void configureForPopupMode()
        {
            // In popup mode the back and star icons are removed, and the settings slot becomes a
            // close icon whose command cancels through onBackClicked.
            TopMenu[0].BackCommandSource = null;
            TopMenu[0].StarSource = null;
            TopMenu[0].SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/x.png");
            TopMenu[0].ToggleSettingsCommand = new RelayCommand(_ => onBackClicked());
        }

        private void onBackClicked()
        {
            // The false flag marks a cancel. The same field values as on OK are passed, with nulls
            // turned into "", so listeners never receive null.
            RequestClose?.Invoke(this, new DSCConfigResultEventArgs(SelectedDSCName ?? "", Password ?? "", SearchString ?? "", "", false));
        }

        private void loadDSCVendors()
        {
            DSCVendorList = new ObservableCollection<string> { "BUSY" };
        }

        private void loadDSCNames()
        {
            DSCNameList = new ObservableCollection<string>();
            try
            {
                // Every Certificate element anywhere in the XML adds its Name child, and
                // certificates with a missing or empty Name are skipped. If loading or parsing
                // throws, the exception is swallowed and the list keeps whatever was added, which
                // is nothing when Parse fails.
                string certsXML = new CrossCutting.PrintModule.Services.DSCServices().LoadCertificatesFromBUSY();
                if (!string.IsNullOrEmpty(certsXML))
                {
                    var xDoc = System.Xml.Linq.XDocument.Parse(certsXML);
                    foreach (var cert in xDoc.Descendants("Certificate"))
                    {
                        string certName = cert.Element("Name")?.Value;
                        if (!string.IsNullOrEmpty(certName))
                        {
                            DSCNameList.Add(certName);
                        }
                    }
                }
            }
            catch (Exception) { /* Silent catch */ }
        }

        private void saveDSCConfig()
        {
            // Checks stop at the first failure with its own message, so the PIN check runs only
            // when both a name and a password are present.
            if (string.IsNullOrWhiteSpace(SelectedDSCName))
            {
                PopupService.Instance.FieldInvalidMsg("Please select a certificate.", "Validation Error");
                return;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                PopupService.Instance.FieldInvalidMsg("Please enter the Password/PIN.", "Validation Error");
                return;
            }

            string returnErrorMsg = "";
            bool isValidPIN = false;
            
            // The literal 3 is passed to the service as is. When the check fails with no message,
            // a generic one is shown instead.
            isValidPIN = new CrossCutting.PrintModule.Services.DSCServices().CheckPINOfDSCOfVendor(3, SelectedDSCName, Password, ref returnErrorMsg);

            if (!isValidPIN)
            {
                PopupService.Instance.FieldInvalidMsg(string.IsNullOrEmpty(returnErrorMsg) 
                    ? "Please specify a valid Password/PIN to sign digitally." 
                    : returnErrorMsg, 
                    "Invalid Password/PIN !");
                return;
            }

            // Reached only after the PIN check passes; the true flag tells the listener the values
            // were confirmed.
            RequestClose?.Invoke(this, new DSCConfigResultEventArgs(SelectedDSCName ?? "", Password ?? "", SearchString ?? "", "", true));
        }
    }
}
