/*
 * Runs the "Validate HSN Online - Single HSN" screen, either as a normal navigated page or as a
 * popup hosted by another view model. ValidateHSN checks the entered code in stages (blank input,
 * GST number in settings, internet, prompt validation, detailed lookup) and fills three portal
 * status strings and a description. A search page can be opened in an overlay to pick a code. In
 * popup mode, SaveAndClose hands the current values back through SaveRequested and then raises
 * CloseRequested, so a host must subscribe to both.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using ClosedXML.Excel;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.Views;
using Controller.Helpers;
using Controller.Services;
using System.Threading.Tasks;

namespace Presentation.ViewModels
{
    public class frmHSNDetViewModel : ViewModelBase
    {
        /// <summary>
        /// Fixed at construction. It decides whether back closes the popup or shows the
        /// Multiple/Single choice dialog, and whether SaveAndClose does anything.
        /// </summary>
        private readonly bool isPopupMode;
        
        private TopBarMenuMasterViewModel _topMenu;
        private string _titleText;
        private string _specifyHSN;
        private string _description;
        private string _statusEwayBillPortal;
        private string _statusEInvoicePortal;
        private string _statusGSTPortal;
        private bool _isStatusVisible;
        private bool _usedForUtility;
        private object _currentPopupPage;
        private bool _isPopupOverlayOpen;

        public event EventHandler<HSNDetData> SaveRequested;
        public event EventHandler CloseRequested;

        public bool IsPopupMode => isPopupMode;
        /// <summary>
        /// The top bar is shown only when the screen is not hosted as a popup.
        /// </summary>
        public bool ShowTopBar => !isPopupMode; 

        public TopBarMenuMasterViewModel TopMenu
        {
            get => _topMenu;
            set { _topMenu = value; OnPropertyChanged(nameof(TopMenu)); }
        }

        public string TitleText
        {
            get => _titleText;
            set => SetProperty(ref _titleText, value);
        }

        public string SpecifyHSN
        {
            get => _specifyHSN;
            set => SetProperty(ref _specifyHSN, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string StatusEwayBillPortal
        {
            get => _statusEwayBillPortal;
            set => SetProperty(ref _statusEwayBillPortal, value);
        }

        public string StatusEInvoicePortal
        {
            get => _statusEInvoicePortal;
            set => SetProperty(ref _statusEInvoicePortal, value);
        }

        public string StatusGSTPortal
        {
            get => _statusGSTPortal;
            set => SetProperty(ref _statusGSTPortal, value);
        }

        public bool IsStatusVisible
        {
            get => _isStatusVisible;
            set => SetProperty(ref _isStatusVisible, value);
        }

        public bool UsedForUtility
        {
            get => _usedForUtility;
            set
            {
                SetProperty(ref _usedForUtility, value);
                // IsHSNInputVisible is computed from UsedForUtility, so its change is raised by
                // hand here.
                OnPropertyChanged(nameof(IsHSNInputVisible));
            }
        }

        public bool IsHSNInputVisible => !UsedForUtility;

        public object CurrentPopupPage
        {
            get => _currentPopupPage;
            set => SetProperty(ref _currentPopupPage, value);
        }

        public bool IsPopupOverlayOpen
        {
            get => _isPopupOverlayOpen;
            set => SetProperty(ref _isPopupOverlayOpen, value);
        }

        public ICommand ValidateHSNCommand { get; }
        public ICommand SearchHSNSACCodeCommand { get; }
        public ICommand ClosePopupCommand { get; }
        public ICommand SaveAndCloseCommand { get; }
        public ICommand ClosePopupModeCommand { get; }

        /// <summary>
        /// The parameterless form builds the non-popup, navigated version.
        /// </summary>
        public frmHSNDetViewModel() : this(false)
        {
        }

        public frmHSNDetViewModel(bool isPopup)
        {
            isPopupMode = isPopup;

            TitleText = "Validate HSN Online- Single HSN";
            
            TopMenu = new TopBarMenuMasterViewModel
            {
                TitleText = "Validate HSN Online- Single HSN",
                UsedForListing = false,
                StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                BackCommand = new RelayCommand(_ => backCommandExecute())
            };

            SpecifyHSN = "";
            Description = "";
            StatusEwayBillPortal = "";
            StatusEInvoicePortal = "";
            StatusGSTPortal = "";
            IsStatusVisible = false;

            ValidateHSNCommand = new RelayCommand(_ => ValidateHSN(), _ => CanValidateHSN());
            SearchHSNSACCodeCommand = new RelayCommand(_ => SearchHSNSACCode());
            ClosePopupCommand = new RelayCommand(_ => ClosePopup());
            SaveAndCloseCommand = new RelayCommand(_ => SaveAndClose());
            
            ClosePopupModeCommand = new RelayCommand(_ => 
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            });
        }

        public void SetData(HSNDetData data)
        {
            // A null argument leaves all current values untouched. Null strings inside data become
            // "" so bindings never see null.
            if (data == null) return;

            SpecifyHSN = data.SpecifyHSN ?? "";
            Description = data.Description ?? "";
            StatusEwayBillPortal = data.StatusEwayBillPortal ?? "";
            StatusEInvoicePortal = data.StatusEInvoicePortal ?? "";
            StatusGSTPortal = data.StatusGSTPortal ?? "";
            IsStatusVisible = data.IsStatusVisible;
            UsedForUtility = data.UsedForUtility;
        }

        #region Commands

        /// <summary>
        /// Returns a Task, but the command lambda discards it, so every failure must be handled
        /// inside. The try/catch turns any exception into an error popup.
        /// </summary>
        private async Task ValidateHSN()
        {
            try
            {
                // Trims the code, and that trimmed value is also the key looked up in the result
                // dictionary below. For example, " 1001 " is validated and looked up as "1001".
                string mHsn = SpecifyHSN?.Trim(); 
                if (string.IsNullOrWhiteSpace(mHsn))
                {
                    PopupService.Instance.ShowError("Data Invalid!!","HSN can not be blank.");
                    return;
                }

                // Validation needs the company GST number. When it is missing, the user may jump
                // to the GST configuration page, but validation stops either way.
                if (string.IsNullOrWhiteSpace(Controller.Constants.CompSettings.GSTNo))
                {
                    bool funcRes = PopupService.Instance.AskYesNo("'GST No.' is not specified in GST configuration. Do you want to configure now?", "Invalid GST No. !!");
                    if(funcRes) NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
                    return;
                }

                BWSService svc = new BWSService();
                // Stops early without calling the online services when no connection is reported.
                bool res = await svc.isInternetAvailable();
                if (!res)
                {
                    PopupService.Instance.ShowError("Internet Connection Error !", "Internet Connection is not available. Please connect your machine to the internet.");
                    return;
                }

                GSTFunc objgstfunc = new GSTFunc();
                var (valid, reason, isBlocker) = await objgstfunc.ValidateHSNCodeWithPrompt(mHsn, false, 0, false, true);

                // An invalid result is either a blocker (error shown, stop) or a warning the user
                // can accept with Yes to continue to the detailed lookup.
                if (!valid)
                {
                    if (isBlocker)
                    {
                        PopupService.Instance.ShowError("Can't proceed !",reason);
                        return;
                    }
                    else
                    {
                        if (!PopupService.Instance.AskYesNo(reason, "Warning !"))
                            return;
                    }
                }
                
                var hsnDetCol = new System.Collections.Generic.Dictionary<string, Controller.DTOs.GeneralDTO>();
                var arrhsn = new System.Collections.Generic.List<string> { mHsn };
                // Fills hsnDetCol with one GeneralDTO per code. If no entry comes back under the
                // trimmed code, the status fields and IsStatusVisible keep their earlier values.
                await objgstfunc.ValidateHSNCodes(arrhsn, 0, hsnDetCol, false, true);

                if (hsnDetCol.ContainsKey(mHsn))
                {
                    var gendetail = hsnDetCol[mHsn];
                    // I1, I2 and I3 map to the GST, e-way bill and e-invoice portals. Only 1 reads
                    // as Valid. For example, I1=1, I2=0, I3=1 gives GST ": Valid", e-way bill ":
                    // Invalid" and e-invoice ": Valid".
                    StatusEwayBillPortal = ": " + (gendetail.I2 == 1 ? "Valid" : "Invalid");
                    StatusEInvoicePortal = ": " + (gendetail.I3 == 1 ? "Valid" : "Invalid");
                    StatusGSTPortal = ": " + (gendetail.I1 == 1 ? "Valid" : "Invalid");
                    
                    // "NA" is used only when all three flags are exactly 0. A flag such as 2 shows
                    // Invalid but does not trigger NA.
                    if (gendetail.I1 == 0 && gendetail.I2 == 0 && gendetail.I3 == 0)
                    {
                        Description = "NA";
                    }
                    else
                    {
                        // Takes the first non-empty of S2 and S3, and otherwise S4 as it is, which
                        // may itself be empty or null.
                        Description = !string.IsNullOrEmpty(gendetail.S2) ? gendetail.S2 :
                                      !string.IsNullOrEmpty(gendetail.S3) ? gendetail.S3 : gendetail.S4;
                    }
                    
                    // The status block stays hidden until one lookup has produced a result.
                    IsStatusVisible = true;
                }

            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error",ex.Message);
            }
        }

        /// <summary>
        /// Gates ValidateHSNCommand on the raw, untrimmed text, so "  " disables it while " 1001"
        /// enables it.
        /// </summary>
        private bool CanValidateHSN()
        {
            return !string.IsNullOrWhiteSpace(SpecifyHSN);
        }

        /// <summary>
        /// A fresh search page is created on every call, and its view model handlers are attached
        /// before the overlay opens.
        /// </summary>
        private void SearchHSNSACCode()
        {
            CurrentPopupPage = new frmSearchHSN();
            // The handlers are wired only when the page's DataContext is a frmSearchHSNViewModel.
            // Otherwise the overlay still opens, but nothing is copied back.
            if (CurrentPopupPage is Page popupPage && popupPage.DataContext is frmSearchHSNViewModel searchHSNVM)
            {
                searchHSNVM.IsPopupMode = true;
                searchHSNVM.RequestClose += (s, e) => ClosePopup();
                searchHSNVM.HSNSelected += (s, selectedHSN) =>
                {
                    // Selecting a code only fills SpecifyHSN. The user still runs validation
                    // separately.
                    SpecifyHSN = selectedHSN;
                    ClosePopup();
                };
            }
            // Opens the overlay even when the handler wiring above was skipped.
            IsPopupOverlayOpen = true;
        }

        /// <summary>
        /// Also drops the page reference, so the next search starts with a new page and a new set
        /// of handlers.
        /// </summary>
        private void ClosePopup()
        {
            IsPopupOverlayOpen = false;
            CurrentPopupPage = null;
        }

        #endregion

        #region Methods

        private void backCommandExecute()
        {
            // In popup mode, back just asks the host to close, with no dialog or navigation.
            if (isPopupMode)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
                return;
            }

            // Otherwise a two-choice dialog offers Multiple HSN (primary) or Single HSN
            // (secondary).
            var frm = new Frm2Option(
                MessageBoxType.Information,
                "Validate HSN !",
                "Validate HSN For",
                "Multiple HSN",
                "Single HSN")
            {
                DisableNavigationOnClose = true
            };

            if (frm.DataContext is Frm2OptionViewModel dialogVM)
            {
                // The handler is attached before the dialog is navigated to, so its result is not
                // missed. Primary opens the bulk validation page, secondary opens a fresh
                // non-popup single-HSN page, and any other result clears navigation history and
                // content.
                dialogVM.RequestClose += (s, result) =>
                {
                    if (result == DialogResult.Primary)
                    {
                        NavigationService.Instance.NavigateTo(new FrmHSNValidation());
                    }
                    else if (result == DialogResult.Secondary)
                    {
                        NavigationService.Instance.NavigateTo(new frmHSNDet(false));
                    }
                    else
                    {
                        NavigationService.Instance.ClearHistory();
                        NavigationService.Instance.ClearContent();
                    }
                };
            }

            // The dialog itself is shown as navigation content rather than as a separate window.
            NavigationService.Instance.NavigateTo(frm);
        }

        /// <summary>
        /// Does nothing outside popup mode.
        /// </summary>
        public void SaveAndClose()
        {
            if (isPopupMode)
            {
                // UsedForUtility is not copied into the result, so receivers get its default of
                // false.
                var data = new HSNDetData
                {
                    SpecifyHSN = SpecifyHSN,
                    Description = Description,
                    StatusEwayBillPortal = StatusEwayBillPortal,
                    StatusEInvoicePortal = StatusEInvoicePortal,
                    StatusGSTPortal = StatusGSTPortal,
                    IsStatusVisible = IsStatusVisible
                };

                // Data is raised before the close request, so the host can store it before the
                // popup goes away.
                SaveRequested?.Invoke(this, data);
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }
        #endregion
    }

    /// <summary>
    /// A plain carrier that moves screen values between a host and this view model, through SetData
    /// in and SaveRequested out.
    /// </summary>
    public class HSNDetData
    {
        public string SpecifyHSN { get; set; }
        public string Description { get; set; }
        public string StatusEwayBillPortal { get; set; }
        public string StatusEInvoicePortal { get; set; }
        public string StatusGSTPortal { get; set; }
        public bool   IsStatusVisible { get; set; }
        public bool   UsedForUtility { get; set; }
    }
}
