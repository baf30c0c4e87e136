/*
 * Backs a WPF screen where the user picks GST document types (Notices, Orders, Registration
 * Certificate) and a date range, then validates that choice before reporting a search or download.
 * Each type is a string flag where "Y" means selected. Setting any flag re-raises change
 * notifications for the two derived properties, IsDateRangeEnabled and SearchButtonText, so bound
 * controls re-read them. The constructor builds the top bar entry, seeds the results grid with
 * seven empty rows and wires the commands. searchExecute checks flags and dates in a fixed order
 * and stops at the first failure with a warning box. The nested GSTDocumentViewModel holds one
 * result row.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Helpers;

namespace Presentation.ViewModels
{
    public class FrmGSTAutomationUtilitiesViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills prop with the calling setter's name when no argument is given.
        /// The derived properties have no setter, so they must be raised with an explicit nameof.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        // ---------------------------------------------------------------
        // Top Bar Menu
        // ---------------------------------------------------------------
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // ---------------------------------------------------------------
        // Document type selection
        // ---------------------------------------------------------------
        private string _notices = "Y";
        /// <summary>
        /// Only the exact string "Y" counts as selected; null, "N" or any other value is treated as
        /// unchecked. All three flags start as "Y", so the date range starts enabled and the button
        /// starts as "Download".
        /// </summary>
        public string Notices
        {
            get => _notices;
            // IsDateRangeEnabled and SearchButtonText are computed from the flags and cannot
            // notify on their own, so every flag setter raises both after storing the value.
            set { _notices = value; onPropertyChanged(); onPropertyChanged(nameof(IsDateRangeEnabled)); onPropertyChanged(nameof(SearchButtonText)); }
        }

        private string _orders = "Y";
        public string Orders
        {
            get => _orders;
            set { _orders = value; onPropertyChanged(); onPropertyChanged(nameof(IsDateRangeEnabled)); onPropertyChanged(nameof(SearchButtonText)); }
        }

        /// <summary>
        /// This flag alone decides the button caption: "Y" gives "Download" even when Notices or
        /// Orders are also selected.
        /// </summary>
        private string _registrationCertificate = "Y";
        public string RegistrationCertificate
        {
            get => _registrationCertificate;
            set { _registrationCertificate = value; onPropertyChanged(); onPropertyChanged(nameof(IsDateRangeEnabled)); onPropertyChanged(nameof(SearchButtonText)); }
        }

        // ---------------------------------------------------------------
        // Date range
        // ---------------------------------------------------------------
        private string _fromDate;
        /// <summary>
        /// The date is kept as raw text. It is parsed only inside searchExecute, and only when
        /// Notices or Orders is selected.
        /// </summary>
        public string FromDate
        {
            get => _fromDate;
            set { _fromDate = value; onPropertyChanged(); }
        }

        private string _toDate;
        public string ToDate
        {
            get => _toDate;
            set { _toDate = value; onPropertyChanged(); }
        }

        // Enabled when Notices or Orders is checked
        public bool IsDateRangeEnabled => Notices == "Y" || Orders == "Y";

        /// <summary>
        /// For example, Notices="Y", Orders="N", RegistrationCertificate="N" gives "Search";
        /// switching RegistrationCertificate to "Y" gives "Download".
        /// </summary>
        public string SearchButtonText => (RegistrationCertificate == "Y") ? "Download" : "Search";

        // ---------------------------------------------------------------
        // GST Document results
        // ---------------------------------------------------------------
        public ObservableCollection<GSTDocumentViewModel> GSTDocuments { get; set; }

        // ---------------------------------------------------------------
        // Commands
        // ---------------------------------------------------------------
        public ICommand SearchCommand { get; }
        public ICommand CBICNotificationCommand { get; }

        // ---------------------------------------------------------------
        // Constructor
        // ---------------------------------------------------------------
        public FrmGSTAutomationUtilitiesViewModel()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "Download GST Documents",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };

            // The seven rows are blank placeholders, so the grid shows empty lines before any
            // result exists.
            GSTDocuments = new ObservableCollection<GSTDocumentViewModel>();
            // Populate with seven blank rows for display
            for (int i = 0; i < 7; i++)
                GSTDocuments.Add(new GSTDocumentViewModel());

            // Both commands are created once here; the properties are get-only, so bindings never
            // need a change notification for them.
            SearchCommand = new RelayCommand(searchExecute);
            CBICNotificationCommand = new RelayCommand(cbicNotificationExecute);
        }

        /// <summary>
        /// Raises the same two notifications the flag setters raise, without changing any value.
        /// </summary>
        public void refreshComputedProperties()
        {
            onPropertyChanged(nameof(IsDateRangeEnabled));
            onPropertyChanged(nameof(SearchButtonText));
        }

        // ---------------------------------------------------------------
        // Commands
        // ---------------------------------------------------------------
        private void backCommandExecute(object obj)
        {
        }

        /// <summary>
        /// The flags are copied into locals first. The checks then run in order: at least one type
        /// selected, then the dates (only for Notices or Orders), then the action message. Every
        /// failure shows a warning and returns, so at most one warning appears per click.
        /// </summary>
        private void searchExecute(object obj)
        {
            string notices = Notices;
            string orders = Orders;
            string reg = RegistrationCertificate;

            // Validation
            if (notices != "Y" && orders != "Y" && reg != "Y")
            {
                // Reached only when none of the three flags equals "Y".
                MessageBox.Show("Please select at least one document type (Notices, Orders, or Registration Certificate).",
                    "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Selecting only Registration Certificate skips every date check, which matches
            // IsDateRangeEnabled being false in that case.
            if (notices == "Y" || orders == "Y")
            {
                if (string.IsNullOrWhiteSpace(FromDate) || string.IsNullOrWhiteSpace(ToDate))
                {
                    MessageBox.Show("Please enter both From Date and To Date.", "Validation",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // An exact parse with the invariant culture accepts only two-digit day and month:
                // "05/03/2024" is 5 March 2024, while "5/3/2024" or "05-03-2024" is rejected.
                if (!DateTime.TryParseExact(FromDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime fd))
                {
                    MessageBox.Show("Invalid From Date format. Please use dd/mm/yyyy.", "Validation",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (!DateTime.TryParseExact(ToDate, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture,
                    System.Globalization.DateTimeStyles.None, out DateTime td))
                {
                    MessageBox.Show("Invalid To Date format. Please use dd/mm/yyyy.", "Validation",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // DateTime.Today has no time part and neither do the parsed dates, so a date equal
                // to today passes the future check.
                DateTime today = DateTime.Today;
                if (fd > today) { MessageBox.Show("From Date Cannot be a Future Date", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                if (td > today) { MessageBox.Show("To Date Cannot be a Future Date",   "Validation", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                // The span check runs before the order check; when fd is after td the difference
                // is negative, so this passes and the next line rejects it. For example,
                // 01/01/2023 to 01/01/2024 is 365 days and passes, while 01/01/2023 to 02/01/2024
                // is 366 days and fails.
                if ((td - fd).TotalDays > 365) { MessageBox.Show("Selected Date can not be greater than one year", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
                if (fd > td) { MessageBox.Show("From Date cannot be greater than To Date.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            }

            // The branch uses the computed caption, so a selected Registration Certificate takes
            // the download path even when Notices or Orders are also selected and their dates have
            // just been checked.
            if (SearchButtonText == "Download")
            {
                MessageBox.Show("Downloading Registration Certificate...", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Searching for GST Documents...", "Info", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void cbicNotificationExecute(object obj)
        {
            try
            {
                // UseShellExecute = true lets the operating system open the URL with its default
                // handler; without it, starting a URL as a process fails on .NET Core.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "https://taxinformation.cbic.gov.in/",
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                // Any failure to launch is shown to the user rather than propagated out of the
                // command.
                MessageBox.Show("Unable to open CBIC website: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // ---------------------------------------------------------------
        // Embedded ViewModel for DataGrid rows
        // ---------------------------------------------------------------
        public class GSTDocumentViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Backs one results-grid row. Each setter notifies through CallerMemberName. Every
            /// column is text except AmountOfDemand, which is a double that defaults to 0 in the
            /// blank rows.
            /// </summary>
            private string _noticeDemandOrderId;
            public string NoticeDemandOrderId
            {
                get => _noticeDemandOrderId;
                set { _noticeDemandOrderId = value; onPropertyChanged(); }
            }

            private string _issuedBy;
            public string IssuedBy
            {
                get => _issuedBy;
                set { _issuedBy = value; onPropertyChanged(); }
            }

            private string _type;
            public string Type
            {
                get => _type;
                set { _type = value; onPropertyChanged(); }
            }

            private string _noticeOrderDescription;
            public string NoticeOrderDescription
            {
                get => _noticeOrderDescription;
                set { _noticeOrderDescription = value; onPropertyChanged(); }
            }

            private string _dateOfIssuance;
            public string DateOfIssuance
            {
                get => _dateOfIssuance;
                set { _dateOfIssuance = value; onPropertyChanged(); }
            }

            private string _dueDate;
            public string DueDate
            {
                get => _dueDate;
                set { _dueDate = value; onPropertyChanged(); }
            }

            private double _amountOfDemand;
            public double AmountOfDemand
            {
                get => _amountOfDemand;
                set { _amountOfDemand = value; onPropertyChanged(); }
            }

            public event PropertyChangedEventHandler PropertyChanged;
            protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
                => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
