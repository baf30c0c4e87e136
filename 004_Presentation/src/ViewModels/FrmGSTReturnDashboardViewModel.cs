/*
 * Drives a WPF dashboard page for one GST return type, chosen by the integer passed to the
 * constructor, which sets the page's captions, which buttons show and the default return period.
 * One shared options object, m_RepOpt, carries the selected period's dates and month numbers, the
 * File Nil flag, the report type and, in Text1, the code of the action to run. Each button handler
 * writes an action code into Text1, usually raises the wait overlay, then calls
 * performGSTRtnDashboardFunctionality, which dispatches on that code to report launchers, e-return
 * launchers or GSTFunc calls that talk to the GST service through popup callbacks. A successful
 * summary step leads to showGSTRtnSummary, which builds a separate options object and navigates to
 * a report grid whose own buttons call back into this view model to compare book data or file the
 * return.
 */
using Controller;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Users.Core;
using Presentation.Controls;
using Presentation.Helpers;
using Presentation.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using Presentation.Views.Reports;
using Presentation.Services;
using Presentation.Commands;
using Presentation.ViewModels.Reports;
using ReportLauncher = Controller.Reports.ReportLauncher;

namespace Presentation.ViewModels
{
    public class FrmGSTReturnDashboardViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        // ========== Default Successful/Failure Brushes ============
        private static readonly Brush SuccessBrush = new SolidColorBrush(Color.FromRgb(22, 163, 74));   // green
        /// <summary>
        /// Both brushes are static, so every dashboard instance shares the same two objects for the
        /// Success and Failure status texts.
        /// </summary>
        private static readonly Brush FailureBrush = new SolidColorBrush(Color.FromRgb(220, 38, 38));  // red

        // ==================================

        #region "Private variables for properties"

        private int reportType;
        /// <summary>
        /// Built by setupReportType from the report type, for example "GSTR-1"; it is the base of
        /// every button caption and of the heading.
        /// </summary>
        private string reportName;
        /// <summary>
        /// Footer text in the form "Authorised Signatory : ( name , PAN - number )", rebuilt by
        /// updatePAN whenever the company settings may have changed.
        /// </summary>
        private string authorisedSignatoryPAN;
        /// <summary>
        /// Holds a full month name from ReturnPeriodList, or an empty string when no period is
        /// selected.
        /// </summary>
        private string selectedReturnPeriod;
        /// <summary>
        /// Backing value of the File Nil check box; its setter also drives which summary and filing
        /// buttons are enabled.
        /// </summary>
        private bool fileNileGSTR1;
        private string viewGSTRtnCaption;
        private string uploadGSTRtnCaption;
        private string resetGSTRtnCaption;
        private string downloadGSTRtnCaption;
        private string reconcileGSTRtnCaption;
        private string downloadGSTRtnPDFCaption;
        private string headingText;
        private bool isIFFVisible;
        private bool isDownloadPDFVisible;
        private bool isReturnPeriodVisible;
        private bool isFileNileVisible;
        private bool isResetVisible;
        private bool isDownloadGSTR1AVisible;
        private bool isGenerateSummaryVisible;
        /// <summary>
        /// Starts true so Generate Summary can be used before any File Nil change;
        /// initializeDefaults then sets FileNileGSTR1 to false, which sets this to true again.
        /// </summary>
        private bool isGenerateSummaryEnabled = true;
        private bool isViewSummaryEnabled;
        private bool isFileWithEVCEnabled;
        private string generateSummaryStatus;
        private bool isGenerateSummaryStatusVisible;
        private Brush generateSummaryStatusColor;
        private string viewSummaryStatus;
        private bool isViewSummaryStatusVisible;
        private Brush viewSummaryStatusColor;
        /// <summary>
        /// Together with _currentPopupPage, set only through OpenPopup and ClosePopup, which are
        /// passed as callbacks so OTP pages can show inside this dashboard.
        /// </summary>
        private bool _isPopupOverlayOpen;
        private object _currentPopupPage;
        /// <summary>
        /// Raised by startBDEPAnimation and cleared by endBDEPAnimation around the longer actions;
        /// overlayMessage holds the text shown with it.
        /// </summary>
        private bool isOverlayVisible;
        private string overlayMessage;

        /// <summary>
        /// Filled by checkInternetAndSetMonth; validateReturnPeriod only rejects future months when
        /// this is true, so with no connection any month of the list is accepted.
        /// </summary>
        private bool isInternetAvailable;
        /// <summary>
        /// DateTime.MinValue means the server date is not known yet; the code then falls back to
        /// the local clock.
        /// </summary>
        private DateTime serverDate;

        /// <summary>
        /// The single options object shared by all actions of this page; it is mutated in place, so
        /// each action sees the period, flags and Text1 left by the steps before it.
        /// </summary>
        private RepOptionsDTO m_RepOpt = new RepOptionsDTO();

        #endregion

        #region "Public properties for binding"
        #region "Properties for INotifyPropertyChanged"
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The caller's member name is used only when no name is passed; every setter here passes
        /// its property name explicitly.
        /// </summary>
        protected void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
                // With no subscribers yet, as while the constructor sets properties before the
                // view binds, the null-conditional call raises nothing.
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion
        
        // TopMenu collection for binding from XAML.
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        /// <summary>
        /// Filled once by initializeLists with twelve month names in financial-year order and never
        /// changed afterwards.
        /// </summary>
        public ObservableCollection<string> ReturnPeriodList { get; set; }

        // ReportType to indicate which type of GST Return dashboard to display
        public int ReportType
        {
            // Read by setupReportType, getNameFromGSTReports, showGSTRtnSummary and the action
            // dispatcher; it is set once in the constructor.
            get => reportType;
            set
            {
                reportType = value;
                onPropertyChanged("ReportType");
            }
        }
        public string ReportName
        {
            get => reportName;
            set
            {
                reportName = value;
                onPropertyChanged("ReportName");
            }
        }
        public string AuthorisedSignatoryPAN
        {
            get => authorisedSignatoryPAN;
            set
            {
                authorisedSignatoryPAN = value;
                onPropertyChanged("AuthorisedSignatoryPAN");
            }
        }
        /// <summary>
        /// Every assignment, including the ones made by this class, runs validateReturnPeriod,
        /// which may clear the value again or copy the period into m_RepOpt.
        /// </summary>
        public string SelectedReturnPeriod
        {
            get => selectedReturnPeriod;
            set
            {
                // The value is stored and announced before validation, so a rejected future month
                // is briefly selected and then replaced by an empty string.
                selectedReturnPeriod = value;
                onPropertyChanged("SelectedReturnPeriod");

                // Validate Return Period
                validateReturnPeriod();
            }
        }

        /// <summary>
        /// Selecting File Nil skips the summary steps: Generate Summary and View Summary are
        /// disabled and File with EVC is enabled at once.
        /// </summary>
        public bool FileNileGSTR1
        {
            get => fileNileGSTR1;
            set
            {
                fileNileGSTR1 = value;
                onPropertyChanged("FileNileGSTR1");

                // Copied into m_RepOpt.Bool1 so the GSTFunc calls see the flag; viewSummaryExecute
                // copies it there again before running.
                m_RepOpt.Bool1 = value;
                if (value)
                {
                    IsGenerateSummaryEnabled = false;
                    IsViewSummaryEnabled = false;
                    IsFileWithEVCEnabled = true;
                }
                else
                {
                    // Clearing File Nil enables Generate Summary and disables File with EVC but
                    // leaves View Summary as it was, so an earlier successful Generate Summary
                    // stays usable.
                    IsGenerateSummaryEnabled = true;
                    IsFileWithEVCEnabled = false;
                }
            }
        }
        /// <summary>
        /// Bound to the Generate Summary button; only the File Nil setter changes it after the
        /// constructor.
        /// </summary>
        public bool IsGenerateSummaryEnabled
        {
            get => isGenerateSummaryEnabled;
            set
            {
                isGenerateSummaryEnabled = value;
                onPropertyChanged("IsGenerateSummaryEnabled");
            }
        }
        public string ViewGSTRtnCaption
        {
            get => viewGSTRtnCaption;
            set
            {
                viewGSTRtnCaption = value;
                onPropertyChanged("ViewGSTRtnCaption");
            }
        }
        public string UploadGSTRtnCaption
        {
            get => uploadGSTRtnCaption;
            set
            {
                uploadGSTRtnCaption = value;
                onPropertyChanged("UploadGSTRtnCaption");
            }
        }
        public string ResetGSTRtnCaption
        {
            get => resetGSTRtnCaption;
            set
            {
                resetGSTRtnCaption = value;
                onPropertyChanged("ResetGSTRtnCaption");
            }
        }
        public string DownloadGSTRtnCaption
        {
            get => downloadGSTRtnCaption;
            set
            {
                downloadGSTRtnCaption = value;
                onPropertyChanged("DownloadGSTRtnCaption");
            }
        }
        public string ReconcileGSTRtnCaption
        {
            get => reconcileGSTRtnCaption;
            set
            {
                reconcileGSTRtnCaption = value;
                onPropertyChanged("ReconcileGSTRtnCaption");
            }
        }
        public string DownloadGSTRtnPDFCaption
        {
            get => downloadGSTRtnPDFCaption;
            set
            {
                downloadGSTRtnPDFCaption = value;
                onPropertyChanged("DownloadGSTRtnPDFCaption");
            }
        }
        /// <summary>
        /// Also copied into the first top-bar item's title at the end of setupReportType.
        /// </summary>
        public string HeadingText
        {
            get => headingText;
            set
            {
                headingText = value;
                onPropertyChanged("HeadingText");
            }
        }

        /// <summary>
        /// Set true only for GSTR-1 when CompSettings.ReturnFillingMode is 0 or 2, as decided in
        /// setupReportType.
        /// </summary>
        public bool IsIFFVisible
        {
            get => isIFFVisible;
            set
            {
                isIFFVisible = value;
                onPropertyChanged("IsIFFVisible");
            }
        }
        public bool IsDownloadPDFVisible
        {
            get => isDownloadPDFVisible;
            set
            {
                isDownloadPDFVisible = value;
                onPropertyChanged("IsDownloadPDFVisible");
            }
        }
        /// <summary>
        /// Hidden for the annual returns, which fix the period to "March" instead of letting the
        /// user choose; checkInternetAndSetMonth only picks a default month when this is true.
        /// </summary>
        public bool IsReturnPeriodVisible
        {
            get => isReturnPeriodVisible;
            set
            {
                isReturnPeriodVisible = value;
                onPropertyChanged("IsReturnPeriodVisible");
            }
        }
        public bool IsFileNileVisible
        {
            get => isFileNileVisible;
            set
            {
                isFileNileVisible = value;
                onPropertyChanged("IsFileNileVisible");
            }
        }
        public bool IsResetVisible
        {
            get => isResetVisible;
            set
            {
                isResetVisible = value;
                onPropertyChanged("IsResetVisible");
            }
        }
        public bool IsDownloadGSTR1AVisible
        {
            get => isDownloadGSTR1AVisible;
            set
            {
                isDownloadGSTR1AVisible = value;
                onPropertyChanged("IsDownloadGSTR1AVisible");
            }
        }
        public bool IsGenerateSummaryVisible
        {
            get => isGenerateSummaryVisible;
            set
            {
                isGenerateSummaryVisible = value;
                onPropertyChanged("IsGenerateSummaryVisible");
            }
        }
        /// <summary>
        /// Enabled after Generate Summary succeeds, when File Nil is selected it is disabled, and
        /// for the annual returns and CMP-08 it starts enabled.
        /// </summary>
        public bool IsViewSummaryEnabled
        {
            get => isViewSummaryEnabled;
            set
            {
                isViewSummaryEnabled = value;
                onPropertyChanged("IsViewSummaryEnabled");
            }
        }
        /// <summary>
        /// Enabled by File Nil, by a successful Generate Summary or View Summary, and from the
        /// start for the annual returns and CMP-08.
        /// </summary>
        public bool IsFileWithEVCEnabled
        {
            get => isFileWithEVCEnabled;
            set
            {
                isFileWithEVCEnabled = value;
                onPropertyChanged("IsFileWithEVCEnabled");
            }
        }

        /// <summary>
        /// Set after every Generate Summary run to a fixed Success or Failure text;
        /// GenerateSummaryStatusColor is set to the matching brush at the same time.
        /// </summary>
        public string GenerateSummaryStatus
        {
            get => generateSummaryStatus;
            set
            {
                generateSummaryStatus = value;
                onPropertyChanged("GenerateSummaryStatus");
            }
        }
        public bool IsGenerateSummaryStatusVisible
        {
            get => isGenerateSummaryStatusVisible;
            set
            {
                isGenerateSummaryStatusVisible = value;
                onPropertyChanged("IsGenerateSummaryStatusVisible");
            }
        }
        public Brush GenerateSummaryStatusColor
        {
            get => generateSummaryStatusColor;
            set
            {
                generateSummaryStatusColor = value;
                onPropertyChanged("GenerateSummaryStatusColor");
            }
        }
        /// <summary>
        /// Same pattern as GenerateSummaryStatus, written by viewSummaryExecute after each View
        /// Summary run.
        /// </summary>
        public string ViewSummaryStatus
        {
            get => viewSummaryStatus;
            set
            {
                viewSummaryStatus = value;
                onPropertyChanged("ViewSummaryStatus");
            }
        }
        public bool IsViewSummaryStatusVisible
        {
            get => isViewSummaryStatusVisible;
            set
            {
                isViewSummaryStatusVisible = value;
                onPropertyChanged("IsViewSummaryStatusVisible");
            }
        }
        public Brush ViewSummaryStatusColor
        {
            get => viewSummaryStatusColor;
            set
            {
                viewSummaryStatusColor = value;
                onPropertyChanged("ViewSummaryStatusColor");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the popup overlay is open.
        /// This property drives the visibility of the Popup within the main dashboard layout.
        /// </summary>
        public bool IsPopupOverlayOpen
        {
            // Bound to the popup's open state; OpenPopup sets the content before this turns true,
            // so the popup never opens empty.
            get => _isPopupOverlayOpen;
            set
            {
                _isPopupOverlayOpen = value;
                onPropertyChanged("IsPopupOverlayOpen");
            }
        }
        /// <summary>
        /// Gets or sets the current content to be displayed inside the popup.
        /// This can be any WPF control, such as a Page or UserControl.
        /// </summary>
        public object CurrentPopupPage
        {
            // Null after ClosePopup; any Page passed to OpenPopup is shown here.
            get => _currentPopupPage;
            set
            {
                _currentPopupPage = value;
                onPropertyChanged("CurrentPopupPage");
            }
        }

        // ==== Animation Parameters =======
        public bool IsOverlayVisible
        {
            // Blocks the dashboard while a long action runs; there is no counter, so the first
            // endBDEPAnimation call hides it even if two actions overlap.
            get => isOverlayVisible;
            set
            {
                isOverlayVisible = value;
                onPropertyChanged("IsOverlayVisible");
            }
        }
        /// <summary>
        /// Chosen by startBDEPAnimation from the action code; unknown codes get "Please wait...".
        /// </summary>
        public string OverlayMessage
        {
            get => overlayMessage;
            set
            {
                overlayMessage = value;
                onPropertyChanged("OverlayMessage");
            }
        }
        // ==================================

        // Commands
        public ICommand ViewGSTR1Command { get; }
        /// <summary>
        /// All commands are get-only and created once in the constructor; each wraps one private
        /// handler of this class.
        /// </summary>
        public ICommand UploadGSTR1Command { get; }
        public ICommand ResetGSTR1Command { get; }

        public ICommand ViewIFFCommand { get; }
        public ICommand UploadIFFCommand { get; }
        public ICommand ResetIFFCommand { get; }

        /// <summary>
        /// Opens the download page for the current report type, while DownloadGSTR1ACommand always
        /// opens it for the GSTR2A value.
        /// </summary>
        public ICommand DownloadGSTR1Command { get; }
        public ICommand DownloadGSTR1ACommand { get; }
        public ICommand ReconcileGSTR1Command { get; }
        /// <summary>
        /// Opens the company GST settings page and rebuilds the footer text when that page returns.
        /// </summary>
        public ICommand UpdatePANCommand { get; }
        public ICommand GenerateSummaryCommand { get; }
        public ICommand ViewSummaryCommand { get; }
        public ICommand FileWithEVCCommand { get; }
        /// <summary>
        /// Bound to the PDF button, which setupReportType keeps hidden for every report type.
        /// </summary>
        public ICommand DownloadGSTR1PDFCommand { get; }
        #endregion

        #region "Constructor"
        /// <summary>
        /// The order of the calls below matters: ReportType is set first because setupReportType
        /// reads it, TopMenu exists before setupReportType retitles it, and initializeDefaults runs
        /// before setupReportType so the type-specific values overwrite the defaults.
        /// </summary>
        public FrmGSTReturnDashboardViewModel(int reportType)
        {
            // Set the ReportType passed as argument
            ReportType = reportType;

            // Wire commands
            ViewGSTR1Command = new RelayCommand(viewGSTR1Execute);
            // RelayCommand is built with only an execute delegate, so these commands carry no
            // enable check of their own; enabling is handled through the Is...Enabled properties
            // bound in the view.
            UploadGSTR1Command = new RelayCommand(uploadGSTR1Execute);
            ResetGSTR1Command = new RelayCommand(resetGSTR1Execute);
            ViewIFFCommand = new RelayCommand(viewIFFExecute);
            UploadIFFCommand = new RelayCommand(uploadIFFExecute);
            ResetIFFCommand = new RelayCommand(resetIFFExecute);
            DownloadGSTR1Command = new RelayCommand(downloadGSTR1Execute);
            DownloadGSTR1ACommand = new RelayCommand(downloadGSTR1AExecute);
            ReconcileGSTR1Command = new RelayCommand(reconcileGSTR1Execute);
            UpdatePANCommand = new RelayCommand(updatePANExecute);
            GenerateSummaryCommand = new RelayCommand(generateSummaryExecute);
            ViewSummaryCommand = new RelayCommand(viewSummaryExecute);
            FileWithEVCCommand = new RelayCommand(fileWithEVCExecute);
            DownloadGSTR1PDFCommand = new RelayCommand(downloadGSTR1PDFExecute);

            // -- Initialize top menu with back, star and setting button
            initializeTopMenu();

            // Initialize lists 
            initializeLists();

            // Initialize variables 
            initializeDefaults();

            // Modify Page based on report type passed
            setupReportType();

            // Update PAN
            updatePAN();

            // Stored in the shared options so GSTFunc and the summary report know which return is
            // being handled.
            m_RepOpt.Int2 = ReportType;

            // Check internet availability and initialize Month dropdown
            checkInternetAndSetMonth();

        }

        // ----------------------------------------------------------------------
        #region "Popup Methods"
        /// <summary>
        /// Shows any WPF Page/UserControl inside the dashboard's popup.
        /// </summary>
        public void OpenPopup(Page page)
        {
            // Content is assigned before the popup opens so the first visible frame already shows
            // the page.
            CurrentPopupPage = page;
            IsPopupOverlayOpen = true;                          // shows popup
        }
        /// <summary>
        /// Hides the popup and clears its content.
        /// </summary>
        public void ClosePopup()
        {
            // The popup is closed before its content is cleared, so the page is not removed while
            // still on screen.
            IsPopupOverlayOpen = false;                         // hides popup
            CurrentPopupPage = null;
        }
        #endregion

        #region "Initialize Methods"
        /// <summary>
        /// Builds one top-bar entry that carries the title, the star, back and settings icons and
        /// the back command; setupReportType later replaces its title with the report heading.
        /// </summary>
        private void initializeTopMenu()
        {
            // -- Initialize top menu
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel> {
                // Left-most item (Back button).
                new TopBarMenuMasterViewModel {
                    TitleText      = "GST Return Dashboard",
                    UsedForListing = false,
                    StarSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)  // wire the back command here
                }
            };
        }

        /// <summary>
        /// Lists the twelve months in financial-year order starting from month 4.
        /// </summary>
        private void initializeLists()
        {
            OtherServices oServic = new OtherServices();
            ReturnPeriodList = new ObservableCollection<string>();
            // For i from 0 to 11 the month is 4 + i, wrapped past 12: i = 0 gives 4, i = 8 gives
            // 12, i = 9 gives 13 - 12 = 1 and i = 11 gives 3, so the list runs 4..12 then 1..3.
            for (int i = 0; i <= 11; i++)
            {
                int mnth = 4 + i;
                if (mnth > 12) mnth = mnth - 12;
                // The month name format follows CompSettings.DateType, the same formatting used
                // later when a default period is selected.
                ReturnPeriodList.Add(oServic.GetFullMonthStr(mnth, CompSettings.DateType));
            }
        }

        /// <summary>
        /// The command parameter must be an element inside the page; any other object, or null,
        /// makes the back button do nothing.
        /// </summary>
        private void backCommandExecute(object obj)
        {
            // Try get a NavigationService from the passed control object
            if (obj is DependencyObject d)
            {
                // Navigation history is preferred, so the page returns to the previous one in its
                // frame when it can.
                var nav = System.Windows.Navigation.NavigationService.GetNavigationService(d);
                if (nav != null && nav.CanGoBack)
                {
                    nav.GoBack();
                    return;
                }

                // Fallback: close owner window
                var window = Window.GetWindow(d);
                // Reached only when there is no navigation service or no back entry, in which case
                // the hosting window is closed instead.
                window?.Close();
            }
        }

        /// <summary>
        /// Sets the baseline state for all report types; setupReportType and
        /// checkInternetAndSetMonth change parts of it afterwards.
        /// </summary>
        private void initializeDefaults()
        {
            // An empty period makes validateReturnPeriod return at once, so m_RepOpt keeps its
            // initial dates.
            SelectedReturnPeriod = "";
            // Going through the property rather than the field also runs the File Nil setter,
            // which enables Generate Summary and disables File with EVC.
            FileNileGSTR1 = false;
            IsViewSummaryEnabled = false;
            IsFileWithEVCEnabled = false;
            IsIFFVisible = false;
            IsDownloadPDFVisible = false;
            IsReturnPeriodVisible = true;
            IsFileNileVisible = true;
            IsResetVisible = true;
            IsDownloadGSTR1AVisible = true;
            IsGenerateSummaryVisible = true;
        }

        /// <summary>
        /// Maps the report type to the display name used in every caption; GSTR4A is shown as
        /// "CMP-08", and any other value gives an empty name, which leaves captions such as "View "
        /// and " Dashboard".
        /// </summary>
        private string getNameFromGSTReports()
        {
            switch (ReportType)
            {
                case (int)GSTReports.GSTR1:
                    return "GSTR-1";
                case (int)GSTReports.GSTR3B:
                    return "GSTR-3B";
                case (int)GSTReports.GSTR4A:
                    return "CMP-08";
                case (int)GSTReports.GSTR4:
                    return "GSTR-4(Annual)";
                case (int)GSTReports.GSTR9:
                    return "GSTR-9";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Example: with name "A" and PAN "X" the text is "Authorised Signatory : ( A , PAN - X )";
        /// with neither it is "Authorised Signatory : ( PAN -  )".
        /// </summary>
        private void updatePAN()
        {
            string footerMsgStr = "Authorised Signatory : ( ";
            // The name and its trailing comma are left out entirely when the name is empty.
            if (!string.IsNullOrEmpty(CompSettings.VATPersonName))
            {
                footerMsgStr += CompSettings.VATPersonName + " , ";
            }
            if (!string.IsNullOrEmpty(CompSettings.VATPANNo))
            {
                footerMsgStr += "PAN - " + CompSettings.VATPANNo;
            }
            else
            {
                footerMsgStr += "PAN - ";
            }
            footerMsgStr += " )";
            // Assigning through the property notifies the footer binding; showGSTRtnSummary copies
            // this same text into the report grid's footer.
            AuthorisedSignatoryPAN = footerMsgStr;
        }

        /// <summary>
        /// Runs once from the constructor, after defaults are set, and tailors captions and button
        /// visibility to ReportType.
        /// </summary>
        private void setupReportType()
        {
            // ReportName based on selected Report Types
            ReportName = getNameFromGSTReports();

            // Change Button Contents
            ViewGSTRtnCaption = "View " + ReportName;
            UploadGSTRtnCaption = "Upload " + ReportName;
            ResetGSTRtnCaption = "Reset " + ReportName;
            DownloadGSTRtnCaption = "Download " + ReportName;
            ReconcileGSTRtnCaption = "Reconcile " + ReportName;
            DownloadGSTRtnPDFCaption = "Download " + ReportName + " PDF";

            // Example: for GSTR-1 the heading becomes "GSTR-1 Dashboard" and the first button
            // reads "View GSTR-1".
            HeadingText = ReportName + " Dashboard";

            // Handle IFF button based on filing mode and report type
            if (CompSettings.ReturnFillingMode == 0 || CompSettings.ReturnFillingMode == 2)       // Monthly or Dynamic Return filling mode only
            {
                // In every branch of this block the PDF button stays hidden; only IFF visibility
                // differs.
                if (ReportType == (int)GSTReports.GSTR1)
                {
                    // Show IFF button only for GSTR-1 Report
                    IsIFFVisible = true;
                    IsDownloadPDFVisible = false;
                    // Overwrites the caption set a few lines above with the same text for GSTR-1.
                    DownloadGSTRtnPDFCaption = "Download GSTR-1 PDF";
                }
                else
                {
                    IsIFFVisible = false;
                    IsDownloadPDFVisible = false;
                }
            }
            else
            {
                IsIFFVisible = false;
                IsDownloadPDFVisible = false;
            }

            // Handle few buttons based on report type
            if (ReportType == (int)GSTReports.GSTR4 || ReportType == (int)GSTReports.GSTR3B ||
                ReportType == (int)GSTReports.GSTR9)
            {
                IsResetVisible = false;
                IsDownloadGSTR1AVisible = false;
                IsFileNileVisible = false;
                // The annual returns have no month choice: the period is fixed to "March" and the
                // summary steps are skipped, so View Summary and File with EVC start enabled.
                if (ReportType == (int)GSTReports.GSTR4 || ReportType == (int)GSTReports.GSTR9)
                {
                    IsGenerateSummaryVisible = false;
                    IsViewSummaryEnabled = true;
                    IsFileWithEVCEnabled = true;
                    IsReturnPeriodVisible = false;
                    // This runs validateReturnPeriod during construction, before the internet
                    // check has run, so no future-month test is applied and m_RepOpt receives
                    // March of CurFY.Year + 1.
                    SelectedReturnPeriod = "March";
                }    
                // GSTR-3B keeps the month selector and the Generate Summary button, but has no
                // Reset, GSTR-1A download or File Nil options.
                if (ReportType == (int)GSTReports.GSTR3B)
                {
                    IsReturnPeriodVisible = true;
                    IsDownloadPDFVisible = false;
                }
            }
            else if (ReportType == (int)GSTReports.GSTR4A)
            {
                IsResetVisible = false;
                IsDownloadGSTR1AVisible = false;
                IsFileNileVisible = false;
                IsGenerateSummaryVisible = false;
                IsViewSummaryEnabled = true;
                IsFileWithEVCEnabled = true;
            }

            // Update Heading in TopBar
            if (TopMenu != null)
            {
                // TopMenu is built by initializeTopMenu, which the constructor calls earlier, so
                // the first item exists here.
                if (TopMenu.Count > 0)
                    TopMenu[0].TitleText = HeadingText;
            }
        }

        /// <summary>
        /// An async void method started from the constructor: it runs synchronously until the first
        /// await and finishes after the constructor has returned, so SelectedReturnPeriod may be
        /// set after the page is already shown.
        /// </summary>
        private async void checkInternetAndSetMonth()
        {
            try
            {
                // --- Check internet and get server date (defaults to System.DateTime.Now) ---
                isInternetAvailable = await (new Controller.Services.BWSService()).isInternetAvailable();
                // The server date is only requested when the connection check passes; otherwise
                // serverDate stays DateTime.MinValue and the local clock is used.
                if (isInternetAvailable)
                {
                    Controller.Helpers.OtherServices os = new Controller.Helpers.OtherServices();
                    DateTime date = DateTime.MinValue;
                    // The server date comes back through the ref argument; if it is left at
                    // DateTime.MinValue, the local clock is used.
                    os.GetServerDateFromUWS(ref date);
                    serverDate = date;
                }

                //--- Determine which month to default to ---
                DateTime refDate = serverDate != DateTime.MinValue ? serverDate : DateTime.Now;

                // Skipped for the annual returns, whose period was already fixed by
                // setupReportType.
                if (IsReturnPeriodVisible)
                {
                    Controller.Helpers.OtherServices oServic = new Controller.Helpers.OtherServices();

                    // Calculates the financial year firstly - for January, February, March -> Calendar Year - 1, for Rest -> Calendar Year
                    Func<int, int, int> computeFyYear = (m, y) => m <= 3 ? y - 1 : y;

                    // Is Current Financial Year (Based on DB) and Month selected is not above local current month
                    Func<int, int, bool> isValidPeriod =
                        (m, y) => computeFyYear(m, y) == CompSettings.CurFY.Year
                                  && (y < refDate.Year || (y == refDate.Year && m <= refDate.Month));

                    // The default is the month before the reference month, since a return is
                    // usually filed for the month that has ended; month 1 wraps to month 12 of the
                    // previous year.
                    int targetMonth = refDate.Month - 1;
                    int targetYear = refDate.Year;
                    if (targetMonth <= 0)
                    {
                        targetMonth = 12;
                        targetYear = refDate.Year - 1;
                    }

                    // Calculating the selected month if Current FY
                    int selectedMonth = 0;
                    // Example with CurFY.Year = Y: a reference month of 5 in Y tries month 4 of Y,
                    // which lies in financial year Y and is not in the future, so month 4 is
                    // chosen; a reference month of 4 in Y tries month 3 of Y, which belongs to
                    // financial year Y - 1, so month 4 itself is chosen instead.
                    if (isValidPeriod(targetMonth, targetYear))
                        selectedMonth = targetMonth;
                    else if (isValidPeriod(refDate.Month, refDate.Year))
                        selectedMonth = refDate.Month;

                    // When neither month belongs to the company's current financial year,
                    // selectedMonth stays 0 and the period is left as it was.
                    if (selectedMonth > 0)
                        SelectedReturnPeriod = oServic.GetFullMonthStr(selectedMonth, CompSettings.DateType);
                }
            }
            catch
            {
                isInternetAvailable = false;
            }
        }
        #endregion

        #region "Helper Methods"
        /// <summary>
        /// Called by the SelectedReturnPeriod setter; when the month is valid it copies the month's
        /// date range, name and financial-month number into m_RepOpt.
        /// </summary>
        private void validateReturnPeriod()
        {
            // Clearing the period, including the clearing done below for a rejected month,
            // re-enters this method and stops here.
            if (string.IsNullOrEmpty(SelectedReturnPeriod)) return;
            int stMonth = CommonFnc.fullMonthStr2No(SelectedReturnPeriod);
            // A month name that CommonFnc cannot convert gives 0 or less, and the period is
            // accepted without changing m_RepOpt.
            if (stMonth <= 0) return;

            // Determine the actual month/year for validation
            int year;
            DateTime fromDate, toDate;
            // Months 1 to 3 belong to the calendar year after CurFY.Year, so their dates are built
            // for CurFY.Year + 1 and the rest for CurFY.Year.
            if (stMonth <= 3)
            {
                CommonFnc.GetActualMonthStartDateEndDate(stMonth, CompSettings.CurFY.Year + 1, out fromDate, out toDate);
                year = CompSettings.CurFY.Year + 1;
            }
            else
            {
                CommonFnc.GetActualMonthStartDateEndDate(stMonth, CompSettings.CurFY.Year, out fromDate, out toDate);
                year = CompSettings.CurFY.Year;
            }
            // Check Date
            int month, monthYear;
            // Without a connection the future-month test is skipped entirely and any listed month
            // is accepted.
            if (isInternetAvailable)
            {
                // The server date is fetched here if checkInternetAndSetMonth has not stored one
                // yet.
                if (serverDate == DateTime.MinValue)
                {
                    OtherServices othSer = new OtherServices();
                    DateTime date = DateTime.MinValue;
                    othSer.GetServerDateFromUWS(ref date);
                    serverDate = date;
                }
                DateTime refDate = serverDate != DateTime.MinValue ? serverDate : DateTime.Now;
                month = refDate.Month; monthYear = refDate.Year;

                // A period is rejected when its calendar year is later than the reference year, or
                // it is the same year with a later month; the current month itself passes.
                if (year > monthYear || (year == monthYear && stMonth > month))
                {
                    // Clearing the period re-enters this method through the setter and returns at
                    // the empty-string check before the error is shown.
                    SelectedReturnPeriod = "";
                    PopupService.Instance.ShowError("Invalid Return Period !", "GST returns can not be filed for a future month.");
                    return;
                }               
            }
            // These option fields are written only for a valid period, so a rejected month keeps
            // whatever dates and month numbers were set before.
            m_RepOpt.StartDate = fromDate;
            m_RepOpt.EndDate = toDate;
            m_RepOpt.Int1 = 1; m_RepOpt.MonthName = SelectedReturnPeriod;
            // Converts the calendar month to its position in the financial year; the same number
            // becomes both StartMonth and EndMonth, so the range covers one month.
            int finMntNo = CommonFnc.Actual2FinMonth(stMonth, CompSettings.CurFY, (int)OtherServices.FinDateTypes.dtCalenderMonth);
            m_RepOpt.StartMonth = finMntNo; m_RepOpt.EndMonth = finMntNo;
        }

        /// <summary>
        /// Shows a full animation with progress and disables the entire dashboard content.
        /// </summary>
        private async Task startBDEPAnimation(string reportSubType)
        {
            // Only the overlay text depends on the action code; codes not listed keep this generic
            // text.
            string message = "Please wait...";
            switch (reportSubType)
            {
                case "RET_U_FILE_GEN_SUMM":
                    message = "Please wait while View Summary is Working !";
                    break;
                case "RET_U_FILE_R1":
                    message = "Please wait while File with EVC is Working !";
                    break;
                case "RET_U_FILE_3B":
                    message = "Please wait while File with EVC is Working !";
                    break;
                case "RET_U_FILE_R4_ANNUAL":
                    message = "Please wait while File with EVC is Working !";
                    break;
                case "RET_U_FILE_CMP08":
                    message = "Please wait while File with EVC is Working !";
                    break;
                case "RET_U_RESET_R1":
                    message = "Please wait while Reset GSTR-1 is Working !";
                    break;
                case "RET_U_RESET_IFF":
                    message = "Please wait while Reset IFF is Working !";
                    break;
                case "RET_U_FILE_PROCEED":
                    message = "Please wait while Generate Summary is Working !";
                    break;
                case "RET_U_FILE_OFFSET_3B":
                    message = "Please wait while OffSet Liability Ledger is Working !";
                    break;
                case "CONFIG_GST_AUTO_DOWNLOAD_GSTR1_PDF":
                    message = "Please wait while PDF is being Downloaded !";
                    break;
                case "CONFIG_GST_AUTO_DOWNLOAD_GSTR9_PDF":
                    message = "Please wait while PDF is being Downloaded !";
                    break;
                case "CONFIG_GST_AUTO_DOWNLOAD_GSTR3B_PDF":
                    message = "Please wait while PDF is being Downloaded !";
                    break;
                case "CONFIG_GST_AUTO_DOWNLOAD_GSTR4_ANNUAL_PDF":
                    message = "Please wait while PDF is being Downloaded !";
                    break;
                default:
                    break;
            }
            OverlayMessage = message;
            IsOverlayVisible = true;
            // Hands control back to the dispatcher once after the overlay properties are set and
            // before the caller starts its awaited work.
            await Task.Yield();
        }

        /// <summary>
        /// Restores the UI by hiding the overlay.
        /// </summary>
        private void endBDEPAnimation()
        {
            // Called by the handlers after their action finishes, whatever its result.
            IsOverlayVisible = false;
        }

        /// <summary>
        /// Applies the persisted date filter of the given report to m_RepOpt.StartDate and EndDate.
        /// The saved date filter key is resolved to its date range and stored back as the
        /// current date filter key of the report grid.
        /// </summary>
        private void applySavedDateFilterToRepOpt(int repId)
        {
            // Any exception while loading or computing the filter is swallowed, leaving
            // m_RepOpt.StartDate and EndDate as they were.
            try
            {
                // Looks up the filters saved for the given report under the master-reports object.
                var filter = ListingFiltersService.loadFilters((int)EObjectID._OV_Master_Reports, repId, 0);
                // No saved filter, or a filter without a date key, leaves the dates untouched.
                if (filter?.DateFilterKey == null) return;

                var key = (DateFilterKey)filter.DateFilterKey.Value;
                // A custom range has no rule to recompute it from today, so nothing is changed.
                if (key == DateFilterKey.Custom) return; // Custom range; leave m_RepOpt as-is

                // Ranges are computed relative to DateTime.Today, not to the selected return
                // period.
                if (computeRangeForFilterKey(key, DateTime.Today, out var from, out var to))
                {
                    m_RepOpt.StartDate = from;
                    m_RepOpt.EndDate = to;
                    // Sync in-memory token so the listing's initial load uses the same saved filter.
                    ReportGridView.SaveDateFilterKey(key);
                }
            }
            catch (Exception)
            {
                // Silently ignore; fall back to whatever is already set in m_RepOpt.
            }
        }

        /// <summary>
        /// Computes a date range for the given filter key relative to the supplied date.
        /// </summary>
        private static bool computeRangeForFilterKey(DateFilterKey key, DateTime today, out DateTime from, out DateTime to)
        {
            // Returns true and a range for each listed key; any other key returns false with both
            // dates set to default.
            switch (key)
            {
                case DateFilterKey.Today:
                    to = from = today;
                    return true;

                case DateFilterKey.Yesterday:
                    to = from = today.AddDays(-1);
                    return true;

                case DateFilterKey.ThisWeek:
                {
                    // Counts days back to Monday: Sunday has value 0, so (0 - 1 + 7) % 7 = 6, and
                    // Wednesday gives (3 - 1 + 7) % 7 = 2, making weeks run Monday to Sunday.
                    int daysFromMonday = ((int)today.DayOfWeek - (int)DayOfWeek.Monday + 7) % 7;
                    from = today.AddDays(-daysFromMonday);
                    to = from.AddDays(6);
                    return true;
                }

                case DateFilterKey.LastWeek:
                {
                    int daysFromMonday = ((int)today.DayOfWeek - (int)DayOfWeek.Monday + 7) % 7;
                    var thisWeekStart = today.AddDays(-daysFromMonday);
                    // Last week ends on the Sunday before this week's Monday and starts six days
                    // before that.
                    to = thisWeekStart.AddDays(-1);
                    from = to.AddDays(-6);
                    return true;
                }

                case DateFilterKey.ThisMonth:
                    from = new DateTime(today.Year, today.Month, 1);
                    to = from.AddMonths(1).AddDays(-1);
                    return true;

                case DateFilterKey.Last7Days:
                    to = today;
                    from = today.AddDays(-6);
                    return true;

                case DateFilterKey.Last30Days:
                    to = today;
                    from = today.AddDays(-29);
                    // The first of month 4 in GlobalVars.curFy serves as the financial-year start
                    // used for clamping.
                    var fyEnd = new DateTime(GlobalVars.curFy, 4, 1);
                    // When the 30-day window crosses that start, it is cut to begin there; for a
                    // today of the tenth of month 4, the window would start in month 3 and is
                    // moved to the first of month 4.
                    if (from < fyEnd && fyEnd <= today)
                        from = fyEnd;
                    return true;

                case DateFilterKey.ThisQuarter:
                {
                    int m = today.Month;
                    // Quarters are calendar quarters; months 1 to 3 fall to the final branch and
                    // start on the first of month 1.
                    if (m >= 4 && m <= 6)
                        from = new DateTime(today.Year, 4, 1);
                    else if (m >= 7 && m <= 9)
                        from = new DateTime(today.Year, 7, 1);
                    else if (m >= 10 && m <= 12)
                        from = new DateTime(today.Year, 10, 1);
                    else
                        from = new DateTime(today.Year, 1, 1);
                    // Example: for month 8, from is the first of month 7 and to is one day before
                    // the first of month 10, the last day of month 9.
                    to = from.AddMonths(3).AddDays(-1);
                    return true;
                }

                case DateFilterKey.TillCurrentDate:
                    // Starts at the first of month 1 of today's calendar year, not at the
                    // financial-year start.
                    from = new DateTime(today.Year, 1, 1);
                    to = today;
                    return true;

                case DateFilterKey.CurrentFinancialYear:
                    // Spans the first of month 4 in GlobalVars.curFy to day 31 of month 3 in the
                    // following year.
                    from = new DateTime(GlobalVars.curFy, 4, 1);
                    to = new DateTime(GlobalVars.curFy + 1, 3, 31);
                    return true;

                default:
                    // Unknown keys return false, so applySavedDateFilterToRepOpt leaves its dates
                    // unchanged.
                    to = from = default;
                    return false;
            }
        }

        /// <summary>
        /// Runs the dashboard action selected in m_RepOpt.Text1.
        /// </summary>
        private async Task<bool> performGSTRtnDashboardFunctionality()
        {
            // Reads m_RepOpt.Text1 as the action code; any report type other than GSTR-1, and any
            // code not listed, returns true without doing anything.
            GSTFunc gstFunc = new GSTFunc();
            if (ReportType == (int)GSTReports.GSTR1)
            {
                switch (m_RepOpt.Text1)
                {
                    case "RET_V_R1":
                        // Apply the user's saved dateFilter so VchListing opens with the same period.
                        var r1RtnStart = m_RepOpt.StartDate; var r1RtnEnd = m_RepOpt.EndDate;
                        // The saved voucher-register filter is written into m_RepOpt, captured,
                        // and the return period's dates are put back straight after, so the
                        // dashboard keeps its own period while the register opens with the user's
                        // saved range.
                        applySavedDateFilterToRepOpt((int)EReports._OV_VchRegister_GSTR1);
                        var r1VchStart = m_RepOpt.StartDate; var r1VchEnd = m_RepOpt.EndDate;
                        m_RepOpt.StartDate = r1RtnStart; m_RepOpt.EndDate = r1RtnEnd;
                        // The callback passes the captured range to the options of the launched
                        // report; with no saved filter it equals the return period.
                        ReportLauncher.LaunchByRepID((int)EReports._OV_VchRegister_GSTR1, "", (repOpt) =>
                        {
                            repOpt.StartDate = r1VchStart;
                            repOpt.EndDate = r1VchEnd;
                        });
                        return true;

                    case "RET_V_IFF":
                        // Same save, apply, capture and restore sequence as RET_V_R1, for the IFF
                        // voucher register.
                        var iffRtnStart = m_RepOpt.StartDate; var iffRtnEnd = m_RepOpt.EndDate;
                        applySavedDateFilterToRepOpt((int)EReports._OV_VchRegister_IFF);
                        var iffVchStart = m_RepOpt.StartDate; var iffVchEnd = m_RepOpt.EndDate;
                        m_RepOpt.StartDate = iffRtnStart; m_RepOpt.EndDate = iffRtnEnd;
                        ReportLauncher.LaunchByRepID((int)EReports._OV_VchRegister_IFF, "", (repOpt) =>
                        {
                            repOpt.StartDate = iffVchStart;
                            repOpt.EndDate = iffVchEnd;
                        });
                        return true;

                    // The e-return launchers receive the date range that validateReturnPeriod
                    // stored for the selected month.
                    case "RET_U_SAVE_R1":
                        Presentation.Services.EReturnLauncher.LaunchGSTR1EReturn(m_RepOpt.StartDate, m_RepOpt.EndDate);
                        return true;

                    case "RET_U_SAVE_IFF":
                        Presentation.Services.EReturnLauncher.LaunchIFFEReturn(m_RepOpt.StartDate, m_RepOpt.EndDate);
                        return true;

                    case "RET_RECONCILE_R1":
                        ReportLauncher.LaunchByRepID((int)EReports._OV_GSTReturn_Reconcile);
                        return true;

                    // Popup actions are passed in as callbacks so GSTFunc can report errors, ask
                    // questions and request an OTP shown inside this dashboard's popup.
                    case "RET_U_FILE_PROCEED":
                        // Generate Summary Button functionality
                        bool proceedSuccess = await gstFunc.ProceedToFile4GSTR1(m_RepOpt,
                            (t, m) => PopupService.Instance.ShowError(t, m),
                            (t, m) => PopupService.Instance.ShowWarning(t, m),
                            (t, m) => PopupService.Instance.ShowSuccess(t, m),
                            (t, m) => PopupService.Instance.AskYesNo(m, t),
                            recType => PopupService.Instance.GetGSTR2AOTP(recType,
                                onShowOtpPage: p => OpenPopup(p),
                                onCloseOtpPage: () => ClosePopup()));
                        // Success enables both View Summary and File with EVC; on failure neither
                        // changes.
                        if (proceedSuccess)
                        {
                            IsViewSummaryEnabled = true;
                            IsFileWithEVCEnabled = true;
                        }
                        return proceedSuccess;

                    // Returns a result flag, an auth key and an error code; only the first two are
                    // used here.
                    case "RET_U_FILE_GEN_SUMM":
                        (bool isSummaryGenerated, string authKey, int errorCode) = await gstFunc.GetSumm4GSTRtn(m_RepOpt,
                                    (t, m) => PopupService.Instance.ShowError(t, m),
                                    (t, m) => PopupService.Instance.ShowWarning(t, m),
                                    (t, m) => PopupService.Instance.ShowSuccess(t, m),
                                    (t, m) => PopupService.Instance.AskYesNo(m, t),
                                    recType => PopupService.Instance.GetGSTR2AOTP(recType,
                                        onShowOtpPage: p => OpenPopup(p),
                                        onCloseOtpPage: () => ClosePopup()));
                        // The summary page is opened only when a non-empty auth key came back;
                        // otherwise the result is returned without navigating.
                        if (isSummaryGenerated && !string.IsNullOrEmpty(authKey))
                        {
                            // Text1 now holds the auth key instead of an action code, and
                            // compareBookDataExecute later passes whatever Text1 holds to the
                            // summary page.
                            m_RepOpt.Text1 = authKey;
                            showGSTRtnSummary(authKey);
                            IsFileWithEVCEnabled = true;
                        }
                        return isSummaryGenerated;

                    // The navigation callback opens the company GST settings page and rebuilds the
                    // footer text on return; the last callback requests the OTP with isEVCOTP set.
                    case "RET_U_FILE_R1":
                        // Main File with EVC button functionality
                        return await gstFunc.FileGSTRtn(m_RepOpt,
                            (t, m) => PopupService.Instance.ShowError(t, m),
                            (t, m) => PopupService.Instance.ShowWarning(t, m),
                            (t, m) => PopupService.Instance.ShowSuccess(t, m),
                            (t, m) => PopupService.Instance.AskYesNo(m, t),
                            recType => PopupService.Instance.GetGSTR2AOTP(recType),
                            () => NavigationService.Instance.NavigateToAndOnReturn(
                                new CreateVATGSTPage(),
                                onReturn: () => updatePAN()),
                            recType => PopupService.Instance.GetGSTR2AOTP(recType, isEVCOTP: true));

                    // Both reset codes call the same GSTFunc method; the code itself remains in
                    // m_RepOpt.Text1 for it to read.
                    case "RET_U_RESET_R1":
                    case "RET_U_RESET_IFF":
                        // Reset GSTR-1 Button functionality
                        return await gstFunc.ResetGSTR1(m_RepOpt,
                            (t, m) => PopupService.Instance.ShowError(t, m),
                            (t, m) => PopupService.Instance.ShowWarning(t, m),
                            (t, m) => PopupService.Instance.ShowSuccess(t, m),
                            (t, m) => PopupService.Instance.AskYesNo(m, t),
                            recType => PopupService.Instance.GetGSTR2AOTP(recType,
                                onShowOtpPage: p => OpenPopup(p),
                                onCloseOtpPage: () => ClosePopup()));
                }
            }
            // Also reached by report types other than GSTR-1, so callers get true for them.
            return true;
        }
        #endregion

        #region "Event Methods"

        /// <summary>
        /// Opening a register is quick, so the view actions run without the wait overlay.
        /// </summary>
        private async void viewGSTR1Execute(object obj)
        {
            m_RepOpt.Text1 = "RET_V_R1";
            await performGSTRtnDashboardFunctionality();
        }
        /// <summary>
        /// Each long action follows the same order: write the code, show the overlay, run the
        /// dispatcher, hide the overlay; the overlay message depends on the code.
        /// </summary>
        private async void uploadGSTR1Execute(object obj)
        {
            m_RepOpt.Text1 = "RET_U_SAVE_R1";
            await startBDEPAnimation(m_RepOpt.Text1);
            await performGSTRtnDashboardFunctionality();
            endBDEPAnimation();
        }
        private async void resetGSTR1Execute(object obj)
        {
            m_RepOpt.Text1 = "RET_U_RESET_R1";
            await startBDEPAnimation(m_RepOpt.Text1);
            await performGSTRtnDashboardFunctionality();
            endBDEPAnimation();
        }
        private async void viewIFFExecute(object obj)
        {
            m_RepOpt.Text1 = "RET_V_IFF";
            await performGSTRtnDashboardFunctionality();
        }
        private async void uploadIFFExecute(object obj)
        {
            m_RepOpt.Text1 = "RET_U_SAVE_IFF";
            await startBDEPAnimation(m_RepOpt.Text1);
            await performGSTRtnDashboardFunctionality();
            endBDEPAnimation();
        }
        private async void resetIFFExecute(object obj)
        {
            m_RepOpt.Text1 = "RET_U_RESET_IFF";
            await startBDEPAnimation(m_RepOpt.Text1);
            await performGSTRtnDashboardFunctionality();
            endBDEPAnimation();
        }
        /// <summary>
        /// Passes the dashboard's own report type to the download page in automatic mode.
        /// </summary>
        private void downloadGSTR1Execute(object obj)
        {
            NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A(ReportType, "Automatic"));
        }
        private void downloadGSTR1AExecute(object obj)
        {
            NavigationService.Instance.NavigateTo(new FrmSaveGSTR2A((int)GSTReports.GSTR2A, "Automatic"));
        }
        private async void reconcileGSTR1Execute(object obj)
        {
            m_RepOpt.Text1 = "RET_RECONCILE_R1";
            await startBDEPAnimation(m_RepOpt.Text1);
            await performGSTRtnDashboardFunctionality();
            endBDEPAnimation();
        }
        /// <summary>
        /// The settings page is opened in its true-argument form, and the footer is rebuilt once
        /// the user returns.
        /// </summary>
        private void updatePANExecute(object obj)
        {
            NavigationService.Instance.NavigateToAndOnReturn(new Views.CreateVATGSTPage(true), onReturn: () => updatePAN());
        }
        /// <summary>
        /// Unlike the other handlers, this one also shows a status text after the run, coloured
        /// with the shared success or failure brush.
        /// </summary>
        private async void generateSummaryExecute(object obj)
        {
            m_RepOpt.Text1 = "RET_U_FILE_PROCEED";
            await startBDEPAnimation(m_RepOpt.Text1);
            bool runResult = await performGSTRtnDashboardFunctionality();
            endBDEPAnimation();

            // The status line stays visible after the first run and is overwritten by every later
            // run.
            IsGenerateSummaryStatusVisible = true;

            // Set Status
            if (runResult)
            {
                GenerateSummaryStatus = "( Status : Success )";
                GenerateSummaryStatusColor = SuccessBrush;
            }
            else
            {
                GenerateSummaryStatus = "( Status : Failure )";
                GenerateSummaryStatusColor = FailureBrush;
            }
        }
        // ==================================
        private void showGSTRtnSummary(string responseStr, bool isCompare = false)
        {
            // Get the GSTRtn Summary in LVReport format
            RepOptionsDTO m_RepOpt = new RepOptionsDTO();
            // From here until the end of the method, the unqualified m_RepOpt is the new local
            // options object that shadows the field; the field is reached only through
            // this.m_RepOpt.
            CommonFnc.initRepOptFields(m_RepOpt, false);

            m_RepOpt.ProjectName = "BMBS1";
            m_RepOpt.CsrName = "CSR_GSTRtnReconSum";
            m_RepOpt.Int2 = ReportType;
            m_RepOpt.Text1 = responseStr;
            m_RepOpt.ShowOnLV = true;
            m_RepOpt.UsedForScrRepOnly = true;
            // Copies the selected period's dates, month numbers, month name and File Nil flag from
            // the dashboard's options, so the summary report covers the same period.
            m_RepOpt.StartDate = this.m_RepOpt.StartDate; m_RepOpt.EndDate = this.m_RepOpt.EndDate;
            m_RepOpt.Int1 = this.m_RepOpt.Int1; m_RepOpt.MonthName = this.m_RepOpt.MonthName; m_RepOpt.Bool1 = this.m_RepOpt.Bool1; m_RepOpt.StartMonth = this.m_RepOpt.StartMonth; m_RepOpt.EndMonth = this.m_RepOpt.EndMonth;
            // The compare view also takes the quarter, skip-month and voucher-series fields that
            // compareBookDataExecute placed in the dashboard's options.
            if (isCompare)
            {
                m_RepOpt.RepID = (int)EReports._OV_GSTR1_Compare;
                m_RepOpt.RepTitle = "GSTR-1/IFF Summary";
                m_RepOpt.Caption = "GSTR-1/IFF Summary";
                m_RepOpt.Int1 = this.m_RepOpt.Int1; 
                m_RepOpt.StartQuarter = this.m_RepOpt.StartQuarter; m_RepOpt.EndQuarter = this.m_RepOpt.EndQuarter;
                m_RepOpt.QuarterNo = this.m_RepOpt.StartQuarter;
                m_RepOpt.Bool12 = true; m_RepOpt.VchSeriesGrpName = this.m_RepOpt.VchSeriesGrpName; m_RepOpt.ReportDateMode = this.m_RepOpt.ReportDateMode;
                m_RepOpt.tmpGenralListPos = this.m_RepOpt.tmpGenralListPos; m_RepOpt.tmpGeneralList = this.m_RepOpt.tmpGeneralList; m_RepOpt.tmpVchSeriesGrpCode = this.m_RepOpt.tmpVchSeriesGrpCode;
                m_RepOpt.FinMonthNo = this.m_RepOpt.StartMonth; m_RepOpt.QuarterName = this.m_RepOpt.QuarterName;
                m_RepOpt.Bool5 = this.m_RepOpt.Bool5; m_RepOpt.Bool8 = this.m_RepOpt.Bool8;
            }
            else
            {
                // GSTR-3B uses its own summary report; every other report type uses the GSTR-1/IFF
                // summary.
                if (ReportType == (int)GSTReports.GSTR3B)
                {
                    m_RepOpt.RepID = (int)EReports._OV_GSTR3B;
                    m_RepOpt.RepTitle = "GSTR-3B Summary";
                    m_RepOpt.Caption = "GSTR-3B Summary";
                }
                else
                {
                    m_RepOpt.RepID = (int)EReports._OV_GSTR1;
                    m_RepOpt.RepTitle = "GSTR-1/IFF Summary";
                    m_RepOpt.Caption = "GSTR-1/IFF Summary";
                }
            }

            // Create the report options view model
            var RepOptVM = new RepOptionsViewModel();
            // Lets the report-options view model set up its options from the prepared object; the
            // empty list is passed as its first argument.
            RepOptVM.showFormScrRep(new List<int>(), m_RepOpt, m_RepOpt.RepID);

            // Navigate to the ReportGridView-based listing view
            var listingVM = new ReportGridViewModel(RepOptVM.RepOpt, RepOptVM.RepID, RepOptVM.Options);
            // The listing keeps its options view model so it can reuse those options when it
            // reloads.
            listingVM.RepOptionsVM = RepOptVM;

            // Footer message and navigation to PAN info
            listingVM.FooterMessage = AuthorisedSignatoryPAN;
            // Clicking the footer opens the GST settings page; on return both this dashboard's
            // footer and the listing's footer are rebuilt.
            listingVM.FooterMessageCommand = new RelayCommand(o => NavigationService.Instance.NavigateToAndOnReturn(new Views.CreateVATGSTPage(), onReturn: () => { updatePAN(); listingVM.FooterMessage = AuthorisedSignatoryPAN; }));

            // The compare view gets no extra buttons, so filing and a second compare are only
            // offered from the plain summary.
            if (!isCompare)
            {
                listingVM.ShowSecondaryButton = true;
                listingVM.SecondaryButtonText = "Compare Books Data";
                listingVM.SecondaryButtonCommand = new RelayCommand(compareBookDataExecute);
                listingVM.ShowProceedButton = true;
                listingVM.ProceedButtonText = "File With EVC (OTP)";
                // Filing from the summary page runs the same steps as the dashboard's File with
                // EVC button, without its blank-period check.
                listingVM.ProceedCommand = new RelayCommand(async o =>
                {
                    this.m_RepOpt.Text1 = "RET_U_FILE_R1";
                    await startBDEPAnimation(this.m_RepOpt.Text1);
                    await performGSTRtnDashboardFunctionality();
                    updatePAN();
                    endBDEPAnimation();
                });
            }

            // Navigation happens before loading, so the grid is shown first and fills in when
            // LoadDataAsync completes, which is not awaited here.
            var view = new Presentation.Views.Reports.ReportGridView(listingVM);
            NavigationService.Instance.NavigateTo(view);

            listingVM.LoadDataAsync(RepOptVM, null, null);    
        }
        /// <summary>
        /// Copies the File Nil flag into the options again just before the summary is requested.
        /// </summary>
        private async void viewSummaryExecute(object obj)
        {
            m_RepOpt.Text1 = "RET_U_FILE_GEN_SUMM";
            // When File Nil is set, the View Summary button is disabled by the File Nil setter, so
            // this path normally runs with the flag cleared.
            m_RepOpt.Bool1 = FileNileGSTR1;
            await startBDEPAnimation(m_RepOpt.Text1);
            bool runResult = await performGSTRtnDashboardFunctionality();
            endBDEPAnimation();

            IsViewSummaryStatusVisible = true;

            // Set Status
            if (runResult)
            {
                ViewSummaryStatus = "( Status : Success )";
                ViewSummaryStatusColor = SuccessBrush;
            }
            else
            {
                ViewSummaryStatus = "( Status : Failure )";
                ViewSummaryStatusColor = FailureBrush;
            }
        }

        /// <summary>
        /// Refuses to file when no period is selected, because the filing call relies on the dates
        /// validateReturnPeriod stored for it.
        /// </summary>
        private async void fileWithEVCExecute(object obj)
        {
            if (string.IsNullOrEmpty(SelectedReturnPeriod))
            {
                PopupService.Instance.ShowError("Filing GSTR-1/IFF !", "Return Period is Blank.");
                return;
            }
            m_RepOpt.Text1 = "RET_U_FILE_R1";
            await startBDEPAnimation(m_RepOpt.Text1);
            await performGSTRtnDashboardFunctionality();
            // The footer is rebuilt after filing because filing may have opened the GST settings
            // page to change the signatory details.
            updatePAN();
            endBDEPAnimation();
        }

        /// <summary>
        /// Prepares quarter, skip-month and voucher-series options and then opens the compare view
        /// of the summary, first asking the user for options when the filing mode and month require
        /// it.
        /// </summary>
        private void compareBookDataExecute(object obj)
        {
            int retFillMode = CompSettings.ReturnFillingMode;
            string monthName = m_RepOpt.MonthName;

            int quarterMonth = 0;
            bool allowMonthlyWhenQuarterly = false;
            bool isSuperUsrMultiBranch = false;

            // Skip for Multibranch connections within a company
            if (UserSession.userContext.profile != null)
            {
                // Super users of companies that keep multi-branch details are offered branch
                // choices when filing quarterly.
                if (UserSession.userContext.profile.isSuperUser && CompSettings.MaintainMultiBranchDet)
                    isSuperUsrMultiBranch = true;
            }

            // Only the last month of each quarter gives a quarter number: June 1, September 2,
            // December 3, March 4; any other month leaves 0.
            if (string.Equals(monthName, "June", StringComparison.OrdinalIgnoreCase)) quarterMonth = 1;
            else if (string.Equals(monthName, "September", StringComparison.OrdinalIgnoreCase)) quarterMonth = 2;
            else if (string.Equals(monthName, "December", StringComparison.OrdinalIgnoreCase)) quarterMonth = 3;
            else if (string.Equals(monthName, "March", StringComparison.OrdinalIgnoreCase)) quarterMonth = 4;

            // Monthly filers choosing a quarter-end month may still be offered quarterly filing,
            // recorded by allowMonthlyWhenQuarterly.
            if (retFillMode == (int)GSTReturnFillingModes.Monthly && quarterMonth > 0)
            {
                allowMonthlyWhenQuarterly = true;
            }

            // Example: Dynamic mode with "December" shows the dialog for quarter 3; Dynamic mode
            // with "November" shows no dialog and uses the current user's voucher series.
            bool showDialogForQuarterly = (retFillMode == (int)GSTReturnFillingModes.Dynamic && quarterMonth > 0);
            bool showDialogForMonthly = (retFillMode == (int)GSTReturnFillingModes.Monthly && allowMonthlyWhenQuarterly);
            bool showDialogForQuarter = (retFillMode == (int)GSTReturnFillingModes.Quarterly && isSuperUsrMultiBranch);

            if (showDialogForQuarterly || showDialogForQuarter || showDialogForMonthly)
            {
                // The dialog receives the quarter number and both flags so it can offer the
                // fitting choices.
                SkipMonthOptionResult opts = PopupService.Instance.ShowSkipMonthOption(quarterMonth, allowMonthlyWhenQuarterly, isSuperUsrMultiBranch);

                // If the user closes the dialog without entering data, no compare view is opened
                // and m_RepOpt is left unchanged.
                if (!opts.EntryDone) return;

                // Dynamic mode always switches to a quarter range; Monthly mode does so only when
                // the user picked "Quarterly" in the dialog.
                if (showDialogForQuarterly)
                {
                    m_RepOpt.ReportDateMode = (int)ReportDateMask.Quarter;
                    m_RepOpt.StartQuarter = quarterMonth;
                    m_RepOpt.EndQuarter = quarterMonth;
                    m_RepOpt.tmpGenralListPos = opts.SkipMonthPos;
                    m_RepOpt.tmpGeneralList = opts.SkipMonthStr;
                }
                else if (allowMonthlyWhenQuarterly && string.Equals(opts.FilingFrequency, "Quarterly", StringComparison.OrdinalIgnoreCase))
                {
                    m_RepOpt.ReportDateMode = (int)ReportDateMask.Quarter;
                    m_RepOpt.StartQuarter = quarterMonth;
                    m_RepOpt.EndQuarter = quarterMonth;
                    m_RepOpt.tmpGenralListPos = opts.SkipMonthPos;
                    m_RepOpt.tmpGeneralList = opts.SkipMonthStr;
                }

                // The voucher series chosen in the dialog is stored in every dialog case,
                // including when the report stays monthly.
                m_RepOpt.tmpVchSeriesGrpCode = opts.VchSeriesGrpCode;
                m_RepOpt.VchSeriesGrpName = opts.VchSeriesGrpName;
            }
            else
            {
                // Without a dialog the voucher series defaults to the group assigned to the
                // current user, with its name looked up from the code.
                VoucherNumberingService vchserv = new VoucherNumberingService();
                m_RepOpt.tmpVchSeriesGrpCode = vchserv.getVchSeriesGrpCodeForCurUser();
                m_RepOpt.VchSeriesGrpName = MasterHelper.masterCode2NameIfExist(m_RepOpt.tmpVchSeriesGrpCode);
            }

            // showGSTRtnSummary sets the report ID again on its own options object, so this
            // assignment affects only the dashboard's shared options.
            m_RepOpt.RepID = (int)EReports._OV_GSTR1_Compare;
            showGSTRtnSummary(m_RepOpt.Text1, true);
        }

        private void downloadGSTR1PDFExecute(object obj)
        {
        }
        #endregion
    }
    #endregion
}
