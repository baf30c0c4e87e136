/*
 * Hosts the backup page. It binds a view model and turns that view model's events into navigation,
 * a login popup and focus moves. It also keeps the company and financial-year pick-list boxes in
 * step with the view model. The constructor assigns the view model, subscribes to its events, then
 * configures the boxes and wires their EntryDone handlers. Entering a company, or the view model
 * locking one, rebinds the FY list and resets the box to "All F.Y.". Each pick-list popup opens on
 * focus and closes only after focus has left both its box and its list.
 */
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;

namespace Presentation.Views
{
    public partial class frmBackupMaster : Page
    {
        /// <summary>
        /// Assigned once in the constructor before any handler is attached, and every handler below
        /// closes over it.
        /// </summary>
        private frmBackupMasterViewModel viewModel;

        public frmBackupMaster()
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            viewModel = new frmBackupMasterViewModel();
            DataContext = viewModel;

            // ── Subscribe to close event ────────────────────────────────────
            viewModel.RequestClose += (s, e) =>
            {
                Presentation.Services.NavigationService.Instance.GoBack();
            };

            // ── Subscribe to login popup request ───────────────────────────
            viewModel.RequestShowLogin += (s, e) =>
            {
                // A new login page is built on each request, so handlers from earlier requests are
                // not carried over.
                var loginPage = new FrmCheckUser(viewModel.UserProfilesForAuth, deleteCompanyMode: false);

                // Wire login success → complete login
                loginPage.LoginSuccessful += (ls, le) =>
                {
                    // If the login page has no view model, an empty user name is passed on.
                    var userName = loginPage.ViewModel?.AuthenticatedUserName ?? "";

                    // The second argument is always an empty string here.
                    viewModel.OnLoginCompleted(userName, "");
                };

                // Wire back/cancel from FrmCheckUser → close popup
                loginPage.RequestClose += (ls, le) => viewModel.ClosePopup();

                // Open popup with login form
                viewModel.CurrentPopupPage = loginPage;
                // The popup content is assigned first, so the popup never opens with the previous
                // page in it.
                viewModel.IsPopupOpen = true;
            };

            // ── Subscribe to focus request → move focus to FY ──────────────
            viewModel.FocusAfterBrowseRequested += (s, e) =>
            {
                // Focus is queued at Input priority rather than set inline, so it moves only after
                // the current handler has returned to the dispatcher.
                this.Dispatcher.BeginInvoke(new Action(() => TxtSelectedFY.Focus()),
                    System.Windows.Threading.DispatcherPriority.Input);
            };

            // Both calls read the view model, so they must follow its assignment; SetupControls
            // seeds the FY list before any EntryDone can replace it.
            SetupControls();
            WirePopups();

            // ── Watch for company name change ──────────────────────────────
            viewModel.PropertyChanged += (s, e) =>
            {
                // This handler fires only when the company is locked and its name is not blank.
                // Unlike the EntryDone path, it does not call LoadFinancialYears or set
                // SelectedFY.
                if (e.PropertyName == nameof(frmBackupMasterViewModel.BusyCompanyName) &&
                    viewModel.IsCompanyLocked &&
                    !string.IsNullOrWhiteSpace(viewModel.BusyCompanyName))
                {
                    TxtBusyCompanyName.Text = viewModel.BusyCompanyName;
                    TxtBusyCompanyName.IsEnabled = false;
                    PopupCompany.IsOpen = false;
                    
                    // Load FY list
                    if (viewModel.FinancialYears.Count == 0)
                        viewModel.FinancialYears.Add("All F.Y.");
                    // ItemsSource is cleared before Items.Clear, because WPF throws if Items is
                    // changed while an ItemsSource is bound.
                    LstFY.ItemsSource = null;
                    LstFY.Items.Clear();
                    LstFY.ItemsSource = viewModel.FinancialYears;
                    TxtSelectedFY.ResetFilterCache();
                    TxtSelectedFY.Text = "All F.Y.";
                }
            };
        }

        private void SetupControls()
        {
            // ── Company Name ──────────────────────────────────────────────────
            TxtBusyCompanyName.BoxType = QuaraNex.BusyBoxTypes.MenuText;
            TxtBusyCompanyName.MaxChar = 100;
            TxtBusyCompanyName.MaxElmt = 8;
            LstCompany.ItemsSource = viewModel.CompanyNames;
            TxtBusyCompanyName.UpdateListBox(LstCompany);
            TxtBusyCompanyName.ShowListAtStartup = true;   // list visible as user types

            // ── FY ────────────────────────────────────────────────────────────
            TxtSelectedFY.BoxType = QuaraNex.BusyBoxTypes.MenuText;
            TxtSelectedFY.MaxChar = 30;
            TxtSelectedFY.MaxElmt = 6;
            // Clearing the list first leaves exactly one "All F.Y." entry, whatever the view model
            // held before.
            viewModel.FinancialYears.Clear();
            viewModel.FinancialYears.Add("All F.Y.");
            LstFY.ItemsSource = viewModel.FinancialYears;
            TxtSelectedFY.UpdateListBox(LstFY);
            TxtSelectedFY.ShowListAtStartup = true;
            TxtSelectedFY.Text = "All F.Y.";

            // ── Output Folder textboxes init ──────────────────────────────────
            TxtBackupPath.BoxType = QuaraNex.BusyBoxTypes.BrowsePath;
            TxtBackupPath.MaxChar = 500;
            TxtSharedFolder.BoxType = QuaraNex.BusyBoxTypes.BrowsePath;
            TxtSharedFolder.MaxChar = 500;
        }

        /// <summary>
        /// Must run after SetupControls, because these handlers rebind the lists that SetupControls
        /// first attached.
        /// </summary>
        private void WirePopups()
        {
            // ── Company Name → EntryDone → load FY list ───────────────────────
            TxtBusyCompanyName.EntryDone += (s, e) =>
            {
                var name = TxtBusyCompanyName.Text;
                // A blank entry is ignored, so the previous company and FY list stay as they were.
                if (string.IsNullOrWhiteSpace(name)) return;

                viewModel.BusyCompanyName = name;

                // Load FY list for selected company
                viewModel.LoadFinancialYears(name);
                // If the company has no years, the list still offers "All F.Y." so the FY box is
                // never empty.
                if (viewModel.FinancialYears.Count == 0)
                    viewModel.FinancialYears.Add("All F.Y.");
                LstFY.ItemsSource = null;
                LstFY.Items.Clear();
                LstFY.ItemsSource = viewModel.FinancialYears;
                TxtSelectedFY.ResetFilterCache();
                TxtSelectedFY.Text = "All F.Y.";
                // The box text and SelectedFY are both reset, so the view model does not keep a
                // year from the previous company.
                viewModel.SelectedFY = "All F.Y.";
            };

            // ── FY → EntryDone → store selection 
            TxtSelectedFY.EntryDone += (s, e) =>
            {
                // A blank FY entry leaves the previously stored selection in place.
                if (!string.IsNullOrWhiteSpace(TxtSelectedFY.Text))
                    viewModel.SelectedFY = TxtSelectedFY.Text;
            };
        }

        private void TxtCompany_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupCompany.IsOpen = true;
        }

        private void TxtCompany_LostFocus(object sender, RoutedEventArgs e)
        {
            // Close only if focus has truly left both the TextBox and ListBox
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Runs at Background priority, after focus has settled on its new element. A click
                // into the list therefore keeps the popup open.
                if (!LstCompany.IsKeyboardFocusWithin)
                    PopupCompany.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        private void TxtFY_GotFocus(object sender, RoutedEventArgs e)
        {
            PopupFY.IsOpen = true;
        }

        private void TxtFY_LostFocus(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Same deferred check as the company popup, applied to the FY list.
                if (!LstFY.IsKeyboardFocusWithin)
                    PopupFY.IsOpen = false;
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Closes the hosted popup through the view model, the same call the login page's
        /// RequestClose makes.
        /// </summary>
        private void BtnClosePopup_Click(object sender, RoutedEventArgs e)
            => viewModel.ClosePopup();
    }
}
