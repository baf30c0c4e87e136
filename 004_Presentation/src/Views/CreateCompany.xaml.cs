/*
 * Drives the company create and modify form, with mode 1 for create and mode 2 for modify, around
 * a CreateCompanyViewModel that holds all field values and does the actual checks. The constructor
 * binds the country, state and MSME lookup lists, applies character limits and input filters, and
 * hooks per-field ValidateEntry handlers that show warnings when a value is rejected. In modify
 * mode it can lock some fields, and in create mode it fills in financial-year dates. A
 * window-level key handler maps F2 to save, F4 to the copy-existing-company popup, and Escape to
 * closing. The SuppressFieldValidation flag on NavigationService is raised before focus leaves a
 * field and cleared at ContextIdle.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Controller.Helpers;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Services;
using Presentation.ViewModels;
using Domain.Users.Core;
using Domain.Users.Policies;

namespace Presentation.Views
{
    public partial class CreateCompany
    {
        /// <summary>
        /// Created in the constructor before any list is bound, because the lookup ItemsSource
        /// bindings and every validation handler read their values from it.
        /// </summary>
        private readonly CreateCompanyViewModel _vm;
        /// <summary>
        /// Any value other than 2 takes the return-to-company-selection branch in BtnBack_Click;
        /// only 1 gets the financial-year defaults.
        /// </summary>
        public int mode;
        /// <summary>
        /// True only while TxtGstin_PreviewKeyDown handles Return or Tab, so TxtGstin_ValidateEntry
        /// can accept without repeating the check and warning.
        /// </summary>
        private bool _validatingGSTINInKeyDown = false;
        /// <summary>
        /// These three stay null until the user confirms a company in the F4 popup, and after that
        /// they are only overwritten by a later confirmation.
        /// </summary>
        private string _copySourceCompCode = null;
        private string _copySourceCompName = null;
        private CopyCompanyMode? _copyMode = null;

        /// <summary>
        /// Defaults to create mode.
        /// </summary>
        public CreateCompany() : this(mode: 1) { }

        /// <summary>
        /// InitializeComponent must run first because every later step touches named controls, and
        /// _vm must exist before any list is given an ItemsSource.
        /// </summary>
        public CreateCompany(int mode)
        {
            // 1. Initialize UI first
            InitializeComponent();
            ThemeManager.Attach(this);
            this.mode = mode;

            TxtGstin.MaxChar = 15;
            TxtCompanyName.MaxChar = 40;
            TxtPrintName.MaxChar = 60;
            CommonFunctions.AttachGSTINInputFilter(TxtGstin);

            // 2. Initialize ViewModel
            _vm = new CreateCompanyViewModel(mode);
            this.DataContext = _vm;

            // 3. Initialize QuaraNex LookupLists
            
            // Countries
            LstCountry.Visibility = Visibility.Visible;
            // WPF throws if ItemsSource is set while the Items collection still holds entries, so
            // each lookup list is cleared before it is bound.
            LstCountry.Items.Clear();
            TxtCountry.BoxType = Controls.QuaraNex.BoxTypes.LookUpBox;
            TxtCountry.MaxChar = 40;
            TxtCountry.MaxElmt = 3;
            LstCountry.ItemsSource = _vm.Countries;
            // UpdateListBox is called after ItemsSource is set, so the lookup box is attached to
            // an already populated list.
            TxtCountry.UpdateListBox(LstCountry);
            TxtCountry.ShowListAtStartup = true;

            // States
            LstState.Visibility = Visibility.Visible;
            LstState.Items.Clear();
            TxtState.BoxType = Controls.QuaraNex.BoxTypes.LookUpBox;
            TxtState.MaxChar = 40;
            TxtState.MaxElmt = 3;
            LstState.ItemsSource = _vm.States;
            TxtState.UpdateListBox(LstState);
            TxtState.ShowListAtStartup = true;

            // Refresh States when Country changes
            _vm.PropertyChanged += (s, e) =>
            {
                // Setting ItemsSource to null first forces a rebind even if States returns the
                // same collection instance. ResetFilterCache then drops filtering left over from
                // the previous country.
                if (e.PropertyName == nameof(_vm.SelectedCountry))
                {
                    LstState.ItemsSource = null;
                    LstState.Items.Clear();
                    LstState.ItemsSource = _vm.States;
                    TxtState.ResetFilterCache();
                }
            };

            // Financial Year picker
            TxtFY.BoxType = Controls.QuaraNex.BoxTypes.Date;
            
            // 5. Handle Mode-specific logic

            if (mode == 2) // Modify
            {
                // In modify mode the starting financial year is locked, with a message shown if
                // the user tries to change it.
                TxtFY.CanBeChanged = _vm.FYCanBeChanged;
                TxtFY.CantChangeMsg = "Beg. FY can not be changed";
                TxtFY.IsEnabled = false;
                BtnSave.ButtonText = "Update Details";

                // Only super user can modify the master details.
                bool IsSuperUser = !UserSession.isInitialized ||
                                   UserPolicy.isNoUserExists()() ||
                                   UserPolicy.isSuperUser()();

                if ( (!IsSuperUser) || _vm.IsBranchUserModify)
                {
                    // Queued at Background priority, so these flags are applied after the
                    // constructor returns and higher-priority dispatcher work has run.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {

                        if (!IsSuperUser)
                        {
                            // Name fields are locked for anyone who is not a super user, and each
                            // shows the same message.
                            TxtCompanyName.CanBeChanged = false;
                            TxtPrintName.CanBeChanged = false;
                            TxtShortName.CanBeChanged = false;

                            TxtCompanyName.CantChangeMsg = "This information can be changed by Super User only.";
                            TxtPrintName.CantChangeMsg = "This information can be changed by Super User only.";
                            TxtShortName.CantChangeMsg = "This information can be changed by Super User only.";
                        }

                        if (_vm.IsBranchUserModify)
                        {
                            // The CIN field is locked only when the view model reports a
                            // branch-user modification, whatever the super-user result.
                            TxtCin.CanBeChanged = false;
                            TxtCin.CantChangeMsg = "You do not have the rights to edit company details";
                        }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }

            // MSME Type Lookup
            LstMsmeType.Visibility = Visibility.Visible;
            // Same lookup setup as country and state, bound to the MSME type list.
            LstMsmeType.Items.Clear();
            TxtMsmeType.BoxType = Controls.QuaraNex.BoxTypes.LookUpBox;
            TxtMsmeType.MaxChar = 40;
            TxtMsmeType.MaxElmt = 3;
            LstMsmeType.ItemsSource = _vm.MsmeTypes;
            TxtMsmeType.UpdateListBox(LstMsmeType);
            TxtMsmeType.ShowListAtStartup = true;

            // 4. Wire validation events for QuaraNex controls
            TxtCompanyName.ValidateEntry += TxtCompanyName_ValidateEntry;
            TxtGstin.ValidateEntry += TxtGstin_ValidateEntry;
            TxtPinCode.ValidateEntry += TxtPinCode_ValidateEntry;
            TxtEmail.ValidateEntry += TxtEmail_ValidateEntry;
            TxtMobile.ValidateEntry += TxtMobile_ValidateEntry;
            TxtItPan.ValidateEntry += TxtItPan_ValidateEntry;
            TxtBooksFy.ValidateEntry += TxtBooksFy_ValidateEntry;
            // Books F.Y. gets auto-completion on key and focus loss, and a prefill on focus.
            TxtBooksFy.PreviewKeyDown += TxtBooksFy_PreviewKeyDown;
            TxtBooksFy.LostFocus += TxtBooksFy_LostFocus;
            TxtBooksFy.GotFocus += TxtBooksFy_GotFocus;
            // Books F.Y. box type - date
            TxtBooksFy.BoxType = Controls.QuaraNex.BoxTypes.Date;

            TxtGstin.BoxType = Controls.QuaraNex.BoxTypes.Simple;
            TxtGstin.MakeTextAllCaps = true;

            TxtCompanyName.BoxType = Controls.QuaraNex.BoxTypes.Simple;

            // Focus on GSTIN after page is fully loaded
            Loaded += (s, e) =>
            {
                // Focus is queued at Input priority so it happens once the loaded page can take
                // it. The copy hint is shown only in create mode and only when other companies
                // exist.
                Dispatcher.BeginInvoke(new Action(() => { TxtGstin.Focus(); }), DispatcherPriority.Input);
                LblCopyExistingHint.Visibility = mode == 1 && _vm.HasExistingCompanies()
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            };

            // GSTIN alphanumeric filter
            TxtGstin.PreviewTextInput += TxtGstin_PreviewTextInput;
            TxtGstin.PreviewKeyDown += TxtGstin_PreviewKeyDown;
            DataObject.AddPastingHandler(TxtGstin, TxtGstin_Pasting);

            // Pin Code digit filter
            TxtPinCode.MaxChar = 10;

            // City letters only
            TxtCity.BoxType = Controls.QuaraNex.BoxTypes.Simple;
            // Letters and spaces only, for both typing and pasting.
            TxtCity.PreviewTextInput += TxtCity_PreviewTextInput;
            DataObject.AddPastingHandler(TxtCity, TxtCity_Pasting);
                        
              // FY controls
            
            TxtFY.DateType = 1;

            // Completes a partial date in the F.Y. box when the user leaves it.
            TxtFY.PreviewKeyDown += TxtFY_PreviewKeyDown;
            TxtFY.LostFocus += TxtFY_LostFocus;

            if (mode == 1)  // Create New
            {
                // The default start date is built from GetCurrentFinancialYear and stored in the
                // view model as dd-MM-yyyy text.
                DateTime FiYr = CommonFnc.Convert2Date(1, 4, GetCurrentFinancialYear(), 1);

                TxtFY.DateVal = FiYr;
                _vm.SelectedFinancialYear = FiYr.ToString("dd-MM-yyyy");

                // Set Books F.Y. text box type to date.
                TxtBooksFy.DateType = 1;
                // Books F.Y. starts equal to F.Y. in create mode.
                TxtBooksFy.DateVal = TxtFY.DateVal;
            }

            // 6. Wire progress requests
            _vm.StartProgressRequested += OnStartProgress;
            _vm.CompleteProgressRequested += OnCompleteProgress;


            // Window-level preview, so these keys work whichever field has focus.
            this.PreviewKeyDown += CreateCompany_PreviewKeyDown;
        }

        /// <summary>
        /// F2 saves, F4 opens the copy popup, and Escape marks the form as closing. All three are
        /// ignored while a company is being created or the progress bar is running.
        /// </summary>
        private void CreateCompany_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                if (_vm.IsCreatingCompany || (BusyPG.IsVisible && BusyPG.Value > 0)) { return; }
                e.Handled = true;
                // Moving focus to BtnSave makes the current field lose focus and commit its text,
                // while the suppress flag stops that field's validation popup. The flag is cleared
                // at ContextIdle, after the queued focus work.
                BtnSave.Focus();
                Presentation.Services.NavigationService.Instance.SuppressFieldValidation = true;
                this.Dispatcher.BeginInvoke(new Action(() => Presentation.Services.NavigationService.Instance.SuppressFieldValidation = false),
                    System.Windows.Threading.DispatcherPriority.ContextIdle);

                
                // The save runs only if the command exists and CanExecute allows it; otherwise F2
                // just moves focus.
                if (_vm.SaveCompanyCommand?.CanExecute(null) == true)
                {
                    _vm.SaveCompanyCommand.Execute(null);
                }
            }
            else if (e.Key == Key.F4)
            {
                if (_vm.IsCreatingCompany || (BusyPG.IsVisible && BusyPG.Value > 0)) { return; }
                e.Handled = true;
                // With no other companies, F4 does nothing. A company name is required before a
                // copy source can be chosen.
                if (!_vm.HasExistingCompanies()) { return; }
                if (string.IsNullOrWhiteSpace(_vm.CompanyName))
                {
                    PopupService.Instance.ShowWarning("Company Name Required", "Company name is blank.", null);

                    TxtCompanyName.Focus();
                    return;
                }
                openCopyExistingCompanyPopup();
            }
            else if (e.Key == Key.Escape)
            {
                if (_vm.IsCreatingCompany || (BusyPG.IsVisible && BusyPG.Value > 0))
                {
                    e.Handled = true;
                    return;
                }
                // The flag lets TxtCompanyName_ValidateEntry skip its duplicate warning while the
                // form is closing.
                _vm.IsFormClosing = true;
            }
        }

        private void openCopyExistingCompanyPopup()
        {
            // With no popup service the key does nothing.
            if (PopupService.Instance == null) { return; }
            var copyVm = new FrmSelectCompanyForCopyViewModel();
            var dialog = new FrmSelectCompanyForCopy(copyVm);
            dialog.RequestClose += (s, ok) =>
            {
                // The popup closes whether the dialog was confirmed or cancelled. A cancel leaves
                // any earlier copy choice unchanged.
                PopupService.Instance.Close();
                if (ok && copyVm.SelectedCompany != null)
                {
                    _copySourceCompCode = copyVm.SelectedCompany.Code;
                    _copySourceCompName = copyVm.SelectedCompany.Name;
                    _copyMode = copyVm.SelectedMode;
                    _vm.CopySourceCompCode = _copySourceCompCode;
                    _vm.CopySourceCompName = _copySourceCompName;
                    // The mode maps to two flags. Config sets only CopyOnlyConfig,
                    // MastersConfigUsers sets only CopyUsers, and MastersConfig leaves both false.
                    _vm.CopyOnlyConfig     = _copyMode == CopyCompanyMode.Config;
                    _vm.CopyUsers          = _copyMode == CopyCompanyMode.MastersConfigUsers;
                    // Safe to read _copyMode.Value here, since it was assigned just above.
                    LblCopyExistingHint.Text =
                        $"Copying from: {_copySourceCompName}  ({modeLabel(_copyMode.Value)}) — press F4 to change";
                }
            };
            PopupService.Instance.Show(dialog);
        }

        /// <summary>
        /// Any value not matched by the two named cases is labelled Config only.
        /// </summary>
        private static string modeLabel(CopyCompanyMode m) => m switch
        {
            CopyCompanyMode.MastersConfig      => "Masters & Config",
            CopyCompanyMode.MastersConfigUsers => "Masters, Config & Users",
            _ => "Config only"
        };

        #region Financial Year

        /// <summary>
        /// Financial years start in April. In February 2025 this returns 2024, and from April 2025
        /// it returns 2025.
        /// </summary>
        public static int GetCurrentFinancialYear()
        {
            DateTime today = DateTime.Now;
            return today.Month < 4 ? today.Year - 1 : today.Year;
        }

        /// <summary>
        /// Appends the current financial year when exactly two date parts were typed, so "15/06"
        /// typed in January 2025 becomes "15/06/2024". Input with one part or three parts is left
        /// alone.
        /// </summary>
        private void AutoCompleteFYDate()
        {
            string input = TxtFY.Text;
            if (string.IsNullOrWhiteSpace(input)) return;
            string[] parts = input.Split(new[] { '-', '/', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                int year = GetCurrentFinancialYear();
                // Reuses the user's separator, checking slash first, then dot, and falling back to
                // dash.
                string sep = input.Contains("/") ? "/" : input.Contains(".") ? "." : "-";
                TxtFY.Text = $"{parts[0]}{sep}{parts[1]}{sep}{year}";
            }
        }

        private void TxtFY_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown runs before the box handles the key, so the completed text is what
            // gets committed.
            if (e.Key == Key.Return || e.Key == Key.Tab)
                AutoCompleteFYDate();
        }

        private void TxtFY_LostFocus(object sender, RoutedEventArgs e)
        {
            AutoCompleteFYDate();
        }

        #endregion

        #region Back button 

        private void BtnBack_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Suppress field validation only - don't move focus away from fields yet
            // This allows QuaraNex.LostFocus() to commit the typed text first
            Presentation.Services.NavigationService.Instance.SuppressFieldValidation = true;
            
            // Clear the suppress flag after the entire event/command queue has fully processed
            Dispatcher.BeginInvoke(new Action(() => Presentation.Services.NavigationService.Instance.SuppressFieldValidation = false), 
                System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        /// <summary>
        /// If the main window or its DataContext is not the expected type, the null-conditional
        /// chain does nothing, but the method still returns without going back.
        /// </summary>
        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            // Any mode other than Modify returns to company selection.
            bool accessedFromLeftSplitButton = mode != 2;
            if (accessedFromLeftSplitButton)
            {
                (((Application.Current.MainWindow as MainWindow)?.DataContext as MainWindowViewModel))?.openSelectCompany();
                return;
            }
            Presentation.Services.NavigationService.Instance.GoBack();
        }

        #endregion

        #region Validation handlers

        /// <summary>
        /// Closes the three lookup popups before any warning is shown, so no list stays open over
        /// it.
        /// </summary>
        private void CloseAllPopups()
        {
            PopupCountry.IsOpen = false;
            PopupState.IsOpen = false;
            PopupMsmeType.IsOpen = false;
        }
 
        /// <summary>
        /// A blank name passes here. Duplicates are rejected only in create mode, and not while the
        /// form is closing.
        /// </summary>
        private void TxtCompanyName_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(_vm.CompanyName)) return;
            if (_vm.Mode == 1 && _vm.IsCompanyNameExists(_vm.CompanyName) && !_vm.IsFormClosing)
            {
                e.IsValid = false;
                CloseAllPopups();

                PopupService.Instance.ShowWarning("Invalid Data !", "This company already exist.", null);

            }
        }

        private void TxtGstin_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // While Enter is being handled in PreviewKeyDown we do the same validation + focus move.
            // Returning false here would make QuaraNex re-enter EditMode, moving/highlighting the text
            // and requiring Enter again. Skip validation here to avoid double validation.
            if (_validatingGSTINInKeyDown) { e.IsValid = true; return; }

            // The wait cursor is reset in finally, even if validation throws.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            { 
                // Trimmed and upper-cased before the check, and the view model keeps the
                // normalised value.
                _vm.Gstin = (_vm.Gstin ?? string.Empty).Trim().ToUpper();
                // A blank GSTIN passes; only a non-blank value that fails IsValidGSTIN is
                // rejected.
                if (!_vm.IsValidGSTIN(_vm.Gstin) && !string.IsNullOrWhiteSpace(_vm.Gstin))
                {
                    CloseAllPopups();
                    PopupService.Instance.ShowWarning("Validation Error", $"GSTIN must be exactly 15 characters. (Entered {_vm.Gstin.Length} character{(_vm.Gstin.Length == 1 ? "" : "s")}.)", null);
                    e.IsValid = false;
                    return;
                }
                e.IsValid = true;
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Both patterns need at least one character and are anchored at both ends, so an empty
        /// string fails and a single bad character rejects the whole input.
        /// </summary>
        private static readonly Regex _alphanumericOnly     = new Regex(@"^[a-zA-Z0-9]+$");
        private static readonly Regex _lettersAndSpacesOnly = new Regex(@"^[a-zA-Z ]+$");

        private void TxtGstin_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !_alphanumericOnly.IsMatch(e.Text);
        }

        /// <summary>
        /// A paste that is not text, or that holds any disallowed character, is cancelled as a
        /// whole rather than stripped.
        /// </summary>
        private void TxtGstin_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string pastedText = (string)e.DataObject.GetData(typeof(string));
                if (!_alphanumericOnly.IsMatch(pastedText))
                    e.CancelCommand();
            }
            else e.CancelCommand();
        }

        private void TxtGstin_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // Return and Tab are consumed here, so focus moves only through the
                // TxtCompanyName.Focus call below.
                e.Handled = true;
                _validatingGSTINInKeyDown = true;
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    _vm.Gstin = (_vm.Gstin ?? string.Empty).Trim().ToUpper();
                    // When the value is invalid, focus stays on the GSTIN box after the warning.
                    if (!_vm.IsValidGSTIN(_vm.Gstin) && !string.IsNullOrWhiteSpace(_vm.Gstin))
                    {
                        CloseAllPopups();
                        PopupService.Instance.ShowWarning("Validation Error", $"GSTIN must be exactly 15 characters. (Entered {_vm.Gstin.Length} character{(_vm.Gstin.Length == 1 ? "" : "s")}.)", null);
                        return;
                    }
                    // Focus moves on only when the view model's fuller GSTIN check succeeds.
                    if (_vm.ValidateGSTINEntry(false))
                        TxtCompanyName.Focus();
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                    // Cleared in finally, so a thrown exception cannot leave later validations
                    // skipped.
                    _validatingGSTINInKeyDown = false;
                }
            }
        }

        /// <summary>
        /// ASCII letters and spaces only, so digits, punctuation and accented letters are blocked.
        /// </summary>
        private void TxtCity_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !_lettersAndSpacesOnly.IsMatch(e.Text);
        }

        private void TxtCity_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string pastedText = (string)e.DataObject.GetData(typeof(string));
                if (!_lettersAndSpacesOnly.IsMatch(pastedText))
                    e.CancelCommand();
            }
            else e.CancelCommand();
        }

        private void TxtPinCode_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // A blank PIN is accepted without calling the view model.
            if (string.IsNullOrWhiteSpace(_vm.PinCode)) return;
            e.IsValid = _vm.IsValidPinCode(_vm.PinCode);
            if (!e.IsValid)
            {
                CloseAllPopups();
                PopupService.Instance.ShowWarning("Validation Error", "PIN Code must be exactly 6 digits.", null);

            }
        }

        private void TxtEmail_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // A blank email gets whatever IsValidEmail returns, but the warning appears only for
            // non-blank input.
            e.IsValid = _vm.IsValidEmail(_vm.Email);
            if (!e.IsValid && !string.IsNullOrWhiteSpace(_vm.Email))
            {
                CloseAllPopups();
                PopupService.Instance.ShowWarning("Validation Error", "Invalid email format.", null);
            }
        }

        /// <summary>
        /// Leaves e.IsValid as it is, so any mobile entry is accepted.
        /// </summary>
        private void TxtMobile_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // No validation required for Mobile No
        }

        private void TxtItPan_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            // Upper-cased and written back before the check, so lowercase input is accepted and
            // stored in upper case.
            _vm.ItPan = _vm.ItPan.ToUpper();
            e.IsValid = _vm.IsValidPAN(_vm.ItPan);
            if (!e.IsValid && !string.IsNullOrWhiteSpace(_vm.ItPan))
            {
                CloseAllPopups();
                PopupService.Instance.ShowWarning("Validation Error", "Invalid PAN format. Expected format: ABCDE1234F", null);

            }
        }

        // ---- Books F.Y. date picker handlers ----
        private void TxtBooksFy_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
                AutoCompleteBooksFyDate();
        }

        /// <summary>
        /// Prefills only when blank, so an existing Books F.Y. value is never overwritten.
        /// </summary>
        private void TxtBooksFy_GotFocus(object sender, RoutedEventArgs e)
        {
            // When Books F.Y. is blank, initialize it with the same date as F.Y.
            if (CommonFnc.blankStr(TxtBooksFy.Text))
                TxtBooksFy.DateVal = TxtFY.DateVal;
        }

        private void TxtBooksFy_LostFocus(object sender, RoutedEventArgs e)
        {
            AutoCompleteBooksFyDate();
        }

        /// <summary>
        /// Like AutoCompleteFYDate, but the year comes from the F.Y. box when its text parses to a
        /// date. If F.Y. parses to a date in 2023, typing "01.04" becomes "01.04.2023".
        /// </summary>
        private void AutoCompleteBooksFyDate()
        {
            string input = TxtBooksFy.Text;
            if (string.IsNullOrWhiteSpace(input)) return;
            string[] parts = input.Split(new[] { '-', '/', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 2)
            {
                // Use the F.Y. year; fall back to current financial year if F.Y. is blank/invalid
                int year = 0;
                string fyText = TxtFY.Text;
                if (!string.IsNullOrWhiteSpace(fyText))
                {
                    if (DateTime.TryParse(fyText, out DateTime fyDate) && fyDate != DateTime.MinValue)
                        year = fyDate.Year;
                }
                // Falls back to the current financial year when F.Y. is blank, does not parse, or
                // gives MinValue.
                if (year == 0) year = GetCurrentFinancialYear();

                string sep = input.Contains("/") ? "/" : input.Contains(".") ? "." : "-";
                TxtBooksFy.Text = $"{parts[0]}{sep}{parts[1]}{sep}{year}";
            }
        }

        private void TxtBooksFy_ValidateEntry(object sender, ValidateEntryEventArgs e)
        {
            e.IsValid = _vm.IsValidBooksFy(_vm.BooksFy);
            // Neither blank input nor the "DD-MM-YYYY" placeholder text triggers a warning, though
            // either can still be rejected.
            if (!e.IsValid && !string.IsNullOrWhiteSpace(_vm.BooksFy) && _vm.BooksFy != "DD-MM-YYYY")
            {
                CloseAllPopups();
                PopupService.Instance.ShowWarning("Validation Error", "Invalid Books F.Y. format.", null);
            }
        }
        #endregion


        #region Progress

        private async void OnStartProgress(TimeSpan duration)
        {
            // Passes the view model's duration straight to the progress bar.
            BusyPG.Start(duration, false);
        }

        private async void OnCompleteProgress()
        {
            // Finishes the progress bar.
            BusyPG.Complete();
        }

        #endregion


        private void TxtPinCode_MyPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Rejects a text input whose first character is not a digit.
            if (!char.IsDigit(e.Text[0]))
            {
                e.Handled = true;
            }
        }
    }
}
