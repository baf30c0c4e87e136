/*
 * Drives a dialog that copies one financial year of a company into a new company, and can also
 * remove that year from the source. The host calls setCompanyName and setCompanyCode, then
 * loadFinYears, which reads the company's years and offers only the earliest and the latest as the
 * two choices. SplitCommand runs onSplit, which asks for confirmation and refuses while the
 * company database is in use or a backup is running. It then runs the split on a worker thread
 * with IsBusy set. On success it invokes OnSplitCompletedCallback and then raises CloseRequested;
 * the back and quit commands raise CloseRequested only while not busy.
 */
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Presentation.ViewModels
{
    public class FrmSplitCompanyViewModel : ViewModelBase
    {
        // ── Menu ──────────────────────────────────────────────────
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ── Properties ────────────────────────────────────────────
        private string _companyName;
        public string CompanyName
        {
            get => _companyName;
            set
            {
                SetProperty(ref _companyName, value);
                // CompanyDisplayText is computed from CompanyName, so its change has to be
                // announced here or the bound text stays stale.
                OnPropertyChanged(nameof(CompanyDisplayText));
            }
        }

        public string CompanyDisplayText => "Company - " + CompanyName;

        // ── Financial Year selection ──────────────────────────────
        private bool _fyFirstSelected = true;
        /// <summary>
        /// onSplit and the confirmation text read only this flag: true picks the earliest loaded
        /// year, and false picks the latest.
        /// </summary>
        public bool FyFirstSelected
        {
            get => _fyFirstSelected;
            set => SetProperty(ref _fyFirstSelected, value);
        }

        private bool _fySecondSelected;
        public bool FySecondSelected
        {
            get => _fySecondSelected;
            set => SetProperty(ref _fySecondSelected, value);
        }

        private string _fyFirstText;
        public string FyFirstText
        {
            get => _fyFirstText;
            set => SetProperty(ref _fyFirstText, value);
        }

        private string _fySecondText;
        public string FySecondText
        {
            get => _fySecondText;
            set => SetProperty(ref _fySecondText, value);
        }

        // ── Options ───────────────────────────────────────────────
        private bool _deleteAfterSplitting;
        public bool DeleteAfterSplitting
        {
            get => _deleteAfterSplitting;
            set => SetProperty(ref _deleteAfterSplitting, value);
        }

        /// <summary>
        /// Defaults to true; loadFinYears sets it false when only one distinct year exists.
        /// </summary>
        private bool _showSecondFY = true;
        public bool ShowSecondFY
        {
            get => _showSecondFY;
            set => SetProperty(ref _showSecondFY, value);
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        private int _progressValue;
        public int ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        // ── Commands ──────────────────────────────────────────────
        public ICommand SplitCommand { get; }
        public ICommand QuitCommand { get; }

        public event EventHandler CloseRequested;
        public Action OnSplitCompletedCallback { get; set; }

        // ── Internal state ────────────────────────────────────────
        private string _companyCode;
        /// <summary>
        /// Earliest and latest parsed years from loadFinYears; both stay 0 until it finds at least
        /// one valid year.
        /// </summary>
        private int _fyFirstYear;
        private int _fyLastYear;

        // ─────────────────────────────────────────────────────────
        public FrmSplitCompanyViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Split Company",
                    UsedForListing = false,
                    ShowStarButton = false,
                    StarSource = null,
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            FyFirstSelected = true;
            DeleteAfterSplitting = false;

            // The split is offered only while IsBusy is false.
            SplitCommand = new RelayCommand(async _ => await onSplit(), _ => !IsBusy);
            QuitCommand = new RelayCommand(backCommandExecute);
        }

        private void backCommandExecute(object obj)
        {
            // Ignored while a split is running, so the dialog can't be closed mid-operation.
            if (IsBusy) return;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // ── Split logic ───────────────────────────────────────────
        private async Task onSplit()
        {
            // The prompt names the chosen year's label; when DeleteAfterSplitting is set it also
            // warns that the year will be removed from the source company. Declining returns with
            // nothing changed.
            bool proceed = DeleteAfterSplitting
                ? PopupService.Instance.AskYesNo(
                    "Proceed with Splitting of " + (FyFirstSelected ? FyFirstText : FySecondText) +
                    " from '" + CompanyName + "' and deletion of this F.Y. from source Company.", "Splitting Company !!")
                : PopupService.Instance.AskYesNo(
                    "Proceed with Splitting of " + (FyFirstSelected ? FyFirstText : FySecondText) +
                    " from '" + CompanyName + "'.", "Splitting Company !!");

            if (!proceed) return;

            // Gate: can't split while someone is using the company or backup is running.
            var svc = new CompanyService();
            // Both checks run on the UI thread before IsBusy is set, so a refusal shows an error
            // and returns with no state changed.
            if (svc.isCompanyDatabaseInUse(_companyCode))
            {
                PopupService.Instance.ShowError("Can't Split Data !", "Some other user is working in this company. Can't proceed for Data Splitting.");
                return;
            }
            if (svc.isBackupInProgress(_companyCode))
            {
                PopupService.Instance.ShowError("Can't Split Data !", "Some exclusive operation is being run in this company. Please Split after some time");
                return;
            }

            // Maps the selection to a start year: with years 2021 and 2023 loaded and the second
            // option chosen, finYear is 2023.
            int finYear = FyFirstSelected ? _fyFirstYear : _fyLastYear;

            // Progress<T> captures the synchronization context of the thread that creates it, here
            // the UI thread, so reports from the worker update ProgressValue on the UI thread.
            var progress = new Progress<int>(p => ProgressValue = p);
            string newCode = null, err = null;
            bool ok = false;

            // IsBusy is cleared in the finally block even when splitCompany throws, so the
            // commands and the back button become usable again.
            IsBusy = true;
            try
            {
                // The service call runs off the UI thread; newCode and err are captured locals, so
                // their ref results are readable after the await.
                await Task.Run(() =>
                {
                    ok = svc.splitCompany(_companyCode, CompanyName, finYear,
                        DeleteAfterSplitting, ref newCode, ref err, progress);
                });
            }
            finally { IsBusy = false; }

            if (ok)
            {
                // finYear 2023 is shown as '2023-2024'. Any text left in err is appended as an
                // extra note rather than treated as a failure.
                string msg = $"Company Splitted successfully with Company Code '{newCode}' and F.Y. '{finYear}-{finYear + 1}'.";
                if (!string.IsNullOrEmpty(err)) msg += "\n" + err;
                PopupService.Instance.ShowSuccess("Company Split !!", msg);
                OnSplitCompletedCallback?.Invoke();
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                // On failure neither the callback nor CloseRequested fires, so the dialog stays
                // open after showing the error.
                PopupService.Instance.ShowError("Can't Split", err);
            }
        }

        public void setCompanyName(string companyName) => CompanyName = companyName;
        /// <summary>
        /// Must be set before loadFinYears or a split, since both pass _companyCode to
        /// CompanyService.
        /// </summary>
        public void setCompanyCode(string companyCode) => _companyCode = companyCode;

        // ── Populate FY radio buttons ─────────────────────────────
        public void loadFinYears()
        {
            var finYears = new CompanyService().getAllFinYears(_companyCode);
            // Entries that don't parse or aren't positive are dropped, duplicates removed and the
            // rest sorted; for example "2022", "2021", "x", "2022" gives 2021, 2022.
            var years = finYears.Select(y => int.TryParse(y, out int n) ? n : 0)
                                .Where(n => n > 0).Distinct().OrderBy(n => n).ToList();
            // With no usable year the method returns and leaves the previous labels and years as
            // they were.
            if (years.Count == 0) return;

            _fyFirstYear = years.First();
            _fyLastYear = years.Last();

            FyFirstText = $"F.Y. {_fyFirstYear} - {_fyFirstYear + 1}";
            // With one year, both fields hold that year, so the second option is hidden and its
            // label cleared. With 2021 and 2022 the labels read 'F.Y. 2021 - 2022' and 'F.Y. 2022
            // - 2023'.
            ShowSecondFY = years.Count > 1;
            FySecondText = ShowSecondFY ? $"F.Y. {_fyLastYear} - {_fyLastYear + 1}" : "";
            // Resets the choice to the earliest year on every load.
            FyFirstSelected = true;
        }
    }
}
