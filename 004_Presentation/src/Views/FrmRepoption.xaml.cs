using Controller.DTOs;
using Controller.Helpers;
using Domain.DTOs;
using Presentation.Controls;
using Presentation.Services;
using Presentation.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Presentation.Views
{
    public partial class FrmRepoption : Page
    {
        private RepoptionViewModel vm;
        private RepoptionSection section;

        // Printer driver fields currently loaded, used to move focus to the right one
        private readonly List<QuaraNex> _printerDriverFields = new List<QuaraNex>();

        // Loader caption cycling
        private System.Windows.Threading.DispatcherTimer _captionTimer;
        /// <summary>
        /// The first entry matches the initial text of LoaderCaption in the XAML.
        /// </summary>
        private static readonly string[] _captions = new string[]
        {
            "Generating Document...",
            "Preparing layout...",
            "Processing data...",
            "Building pages...",
            "Almost there..."
        };
        private int _captionIndex;

        // rep_id tracked at page level to choose the format suggestions.
        private int _repid;

        // Guards against re-attempting the auto-skip direct action.
        private bool _autoDirectActionAttempted;
        // Guards against navigating back more than once on repeated Esc presses.
        private bool _isClosingPage;

        /// <summary>
        /// All five constructors repeat the same wiring: view model, event subscriptions and the
        /// caption timer. A change to one must be repeated in the others.
        /// </summary>
        public FrmRepoption(RepoptionSection repoptionSection, int repId = 0, long vchCode = 0, int customActionType = 0, bool faVch = false, bool isInventory = false, int docFormatSlot = 1, int prevFyYear = 0)
        {
            section = repoptionSection;
            InitializeComponent();
            ThemeManager.Attach(this);
            _repid = repId;

            // The view model is created per page, so the subscriptions below share the page's
            // lifetime.
            this.DataContext = new RepoptionViewModel(repoptionSection, repId, vchCode, customActionType, faVch, isInventory, docFormatSlot, prevFyYear);
            vm = (RepoptionViewModel)this.DataContext;

            this.Loaded += Page_Loaded;
            this.vm.StartProgressRequested += onStartLoader;
            this.vm.CompleteProgressRequested += onStopLoader;
            this.vm.FocusPrinterDriverRequested += onFocusPrinterDriver;

            // Setup caption cycling timer
            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = System.TimeSpan.FromSeconds(2)
            };
            _captionTimer.Tick += (s, e) =>
            {
                // The index wraps after the last caption. With 5 captions, index 4 moves back to
                // 0, so the text cycles every 10 seconds at a 2-second interval.
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                LoaderCaption.Text = _captions[_captionIndex];
            };
        }

        /// <summary>
        /// Custom constructor for multiple voucher codes in a single print/PDF job.
        /// </summary>
        public FrmRepoption(RepoptionSection repoptionSection, int repId, List<long> vchCodes, int customActionType = 0, bool faVch = false, bool isInventory = false)
        {
            section = repoptionSection;
            InitializeComponent();
            ThemeManager.Attach(this);
            _repid = repId;

            this.DataContext = new RepoptionViewModel(repoptionSection, repId, vchCodes, customActionType, faVch, isInventory);
            vm = (RepoptionViewModel)this.DataContext;

            this.Loaded += Page_Loaded;
            this.vm.StartProgressRequested += onStartLoader;
            this.vm.CompleteProgressRequested += onStopLoader;
            this.vm.FocusPrinterDriverRequested += onFocusPrinterDriver;

            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = System.TimeSpan.FromSeconds(2)
            };
            _captionTimer.Tick += (s, e) =>
            {
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                LoaderCaption.Text = _captions[_captionIndex];
            };
        }


        #region Constructor for Report Generation

        /// <summary>
        /// Constructor for Report Generation flow
        /// </summary>
        /// <param name="reportPdfGenerator">Function that generates PDF and returns the path</param>
        /// <param name="reportExcelGenerator">Function that generates Excel file at given path</param>
        /// <param name="reportCsvGenerator">Function that generates CSV file at given path</param>
        /// <param name="reportName">Name of the report (default: "Report")</param>
        /// <param name="reportGoogleSheetGenerator">Function that exports the report to a Google Sheet</param>
        /// <param name="repId">Report id</param>

        public FrmRepoption(Func<string> reportPdfGenerator, Action<string> reportExcelGenerator, Action<string> reportCsvGenerator, string reportName = "Report", Action<string, int, int> reportGoogleSheetGenerator = null, int repId = 0)
        {
            section = RepoptionSection.Report;
            InitializeComponent();
            ThemeManager.Attach(this);
            _repid = repId;

            this.DataContext = new RepoptionViewModel(reportPdfGenerator, reportExcelGenerator, reportCsvGenerator, reportName, reportGoogleSheetGenerator, repId);
            vm = (RepoptionViewModel)this.DataContext;
            this.Loaded += Page_Loaded;
            this.vm.StartProgressRequested += onStartLoader;
            this.vm.CompleteProgressRequested += onStopLoader;
            this.vm.FocusPrinterDriverRequested += onFocusPrinterDriver;

            // Setup caption cycling timer
            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = System.TimeSpan.FromSeconds(2)
            };
            _captionTimer.Tick += (s, e) =>
            {
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                LoaderCaption.Text = _captions[_captionIndex];
            };
        }

        // Esc closes the page, Left/Right move between action buttons and
        // Ctrl+Shift+C calibrates the barcode printer. Other keys use the
        // standard framework focus navigation.

        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Ignore repeated Esc while the page is already closing.
                if (_isClosingPage) { e.Handled = true; return; }
                // The flag is only cleared in Page_Loaded, so further Esc presses are swallowed
                // until the page loads again.
                _isClosingPage = true;

                e.Handled = true;
                this.Focus();
                Keyboard.ClearFocus();
                // A failure while clearing the barcode caches must not stop the page from closing.
                try { vm?.clearBarcodeMasterCaches(); } catch { }
                // GoBack is deferred to Background priority, so it runs after the current key
                // event has finished. It also only runs if navigation can still go back at that
                // point.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Presentation.Services.NavigationService.Instance != null && Presentation.Services.NavigationService.Instance.CanGoBack)
                    {
                        Presentation.Services.NavigationService.Instance.GoBack();
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            else if (e.Key == Key.Left || e.Key == Key.Right)
            {
                // Handle arrow key navigation between action buttons
                var focusedButton = Keyboard.FocusedElement as ButtonControl;
                if (focusedButton != null)
                {
                    var buttons = getVisibleActionButtons();
                    int idx = buttons.IndexOf(focusedButton);
                    // The arrow is only marked handled when focus can actually move. Otherwise it
                    // falls through to the standard framework navigation.
                    if (idx >= 0 && buttons.Count > 1)
                    {
                        // The index wraps at both ends. With 3 buttons, Left from index 0 gives (0
                        // - 1 + 3) % 3 = 2, and Right from index 2 gives 0.
                        int nextIdx = e.Key == Key.Left
                            ? (idx - 1 + buttons.Count) % buttons.Count
                            : (idx + 1) % buttons.Count;
                        buttons[nextIdx].Focus();
                        e.Handled = true;
                    }
                }
            }
            else if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                // Calibrate printer (Ctrl+Shift+C) — only when barcode printing is active
                if (vm != null && vm.IsBarcodePrinting && vm.CalibratePrinterCommand != null && vm.CalibratePrinterCommand.CanExecute(null))
                {
                    vm.CalibratePrinterCommand.Execute(null);
                    e.Handled = true;
                }
            }
        }

        private List<ButtonControl> getVisibleActionButtons()
        {
            var result = new List<ButtonControl>();
            collectActionButtons(this, result);
            return result;
        }

        /// <summary>
        /// This is a depth-first walk in visual-tree order, and that order is the Left/Right order.
        /// The walk also descends into a matched button, so nested buttons are collected too.
        /// </summary>
        private static void collectActionButtons(DependencyObject parent, List<ButtonControl> acc)
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var btn = child as ButtonControl;
                if (btn != null && btn.IsVisible && btn.IsEnabled)
                    acc.Add(btn);
                collectActionButtons(child, acc);
            }
        }

        /// <summary>
        /// Constructor for reports with a listing mode.
        /// isListingMode=true  → clean data grid, shows Close only (browsing)
        /// isListingMode=false → aesthetically adjusted grid, shows Print/PDF/Excel
        /// </summary>
        public FrmRepoption(Func<string> reportPdfGenerator, string reportName, bool isListingMode)
        {
            section = RepoptionSection.Report;
            InitializeComponent();
            ThemeManager.Attach(this);
            _repid = 0;
            this.DataContext = new RepoptionViewModel(reportPdfGenerator, reportName, isListingMode);
            vm = (RepoptionViewModel)this.DataContext;
            this.Loaded += Page_Loaded;
            this.vm.StartProgressRequested += onStartLoader;
            this.vm.CompleteProgressRequested += onStopLoader;
            this.vm.FocusPrinterDriverRequested += onFocusPrinterDriver;
            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = System.TimeSpan.FromSeconds(2)
            };
            _captionTimer.Tick += (s, e) =>
            {
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                LoaderCaption.Text = _captions[_captionIndex];
            };
        }

        #endregion
        /// <summary>
        /// barcode print
        /// </summary>
        /// <param name="bcPrintRequest"></param>
        /// <param name="masterMode"></param>
        public FrmRepoption(BCPrintRequestDTO bcPrintRequest, bool masterMode = false)
        {
            section = RepoptionSection.Barcode;
            InitializeComponent();
            ThemeManager.Attach(this);

            _repid = 0;
            this.DataContext = new RepoptionViewModel(bcPrintRequest, masterMode);
            vm = (RepoptionViewModel)this.DataContext;
            this.Loaded += Page_Loaded;

            this.vm.StartProgressRequested += onStartLoader;
            this.vm.CompleteProgressRequested += onStopLoader;
            this.vm.FocusPrinterDriverRequested += onFocusPrinterDriver;

            // Setup caption cycling timer
            _captionTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = System.TimeSpan.FromSeconds(2)
            };
            _captionTimer.Tick += (s, e) =>
            {
                _captionIndex = (_captionIndex + 1) % _captions.Length;
                LoaderCaption.Text = _captions[_captionIndex];
            };
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // This re-arms Esc when the page is shown again after a back navigation.
            _isClosingPage = false;
            this.Focus();
            initializeControls();

            // When the options form is to be skipped, run the e-mail, SMS or print action
            // directly against the primary section.
            if (vm != null && vm.ShouldSkipPrintOptionsForm)
            {
                if (!_autoDirectActionAttempted)
                {
                    // The flag is set before the action is queued. If the action makes the page
                    // load again, the second load takes the go-back branch instead of repeating
                    // the print, e-mail or SMS.
                    _autoDirectActionAttempted = true;
                    // Sections must hold at least one entry here, otherwise indexing throws.
                    var primary = vm.Sections[0];
                    // The action type is read now, before the queued call runs.
                    int actionType = vm.CustomActionType;
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (actionType == (int)CustomActionTypesEnum.WhatsAppPDF)
                            vm.executeEmailForSection(primary);
                        else if (actionType == (int)CustomActionTypesEnum.SMS)
                            vm.executeSMSForSection(primary);
                        else
                            vm.executePrintForSection(primary);
                    }), System.Windows.Threading.DispatcherPriority.Background);
                    return;
                }

                // Page loaded again after the direct action already ran — go back.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The page may already have been unloaded by the time this queued call runs.
                    // In that case GoBack is skipped.
                    if (!IsLoaded) return;
                    try { Presentation.Services.NavigationService.Instance.GoBack(); } catch { }
                }), System.Windows.Threading.DispatcherPriority.Background);
                return;
            }

            // Loaded priority lets the templated sections and their buttons enter the visual tree
            // before the first visible, enabled button is focused. With no such button, nothing is
            // focused.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                var buttons = getVisibleActionButtons();
                if (buttons.Count > 0)
                    buttons[0].Focus();
            }));
        }


        /// <summary>
        /// The cycle restarts from the first caption every time a generation begins.
        /// </summary>
        private void onStartLoader(TimeSpan duration)
        {
            _captionIndex = 0;
            LoaderCaption.Text = _captions[0];
            _captionTimer.Start();
        }

        /// <summary>
        /// The first caption is restored, so the next time the overlay appears it starts with the
        /// same text as the XAML default.
        /// </summary>
        private void onStopLoader()
        {
            _captionTimer.Stop();
            LoaderCaption.Text = _captions[0];
        }

        private void initializeControls()
        {
        }

        #region Helper Methods
        /// <summary>
        /// This depends on the XAML layout StackPanel -&gt; QuaraNex + Popup(Border -&gt; ListBox)
        /// and returns the first match. If the layout changes, this returns null and the Loaded
        /// handlers leave the field without suggestions.
        /// </summary>
        private ListBox findSiblingListBox(QuaraNex quaraNex)
        {
            // The XAML structure is: StackPanel -> QuaraNex + Popup(Border -> ListBox)
            if (quaraNex.Parent is StackPanel parentPanel)
            {
                foreach (var child in parentPanel.Children)
                {
                    if (child is Popup popup && popup.Child is Border border && border.Child is ListBox listBox)
                    {
                        return listBox;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reverse lookup. The XAML structure is StackPanel -> QuaraNex + Popup(Border -> ListBox),
        /// so from the ListBox we climb Parent (Border) -> Parent (Popup) -> Parent (StackPanel)
        /// and scan those siblings for the QuaraNex.
        /// </summary>
        private QuaraNex findSiblingQuaraNex(ListBox listBox)
        {
            if (!(listBox.Parent is Border border)) return null;
            if (!(border.Parent is Popup popup)) return null;
            if (!(popup.Parent is StackPanel panel)) return null;
            foreach (var child in panel.Children)
                if (child is QuaraNex bt) return bt;
            return null;
        }

        /// <summary>
        /// Returns the text of the selected item of the list box, or an empty string.
        /// </summary>
        private string getSelectedValue(ListBox listBox)
        {
            // Items added in this file are plain strings, so they take the ToString path. A
            // ListBoxItem yields its Content instead.
            if (listBox.SelectedItem is ListBoxItem item)
            {
                return item.Content?.ToString() ?? "";
            }
            return listBox.SelectedItem?.ToString() ?? "";
        }

        /// <summary>
        /// Resolve a QuaraNex in the same XAML section as <paramref name="origin"/>
        /// by climbing the visual tree and looking the name up at each level.
        /// </summary>
        private static QuaraNex ResolveSameSectionQuaraNex(FrameworkElement origin, string targetName)
        {
            // The nearest match while climbing wins. Null is returned once the root is passed
            // without a match.
            if (origin == null || string.IsNullOrEmpty(targetName)) return null;
            DependencyObject cur = origin;
            while (cur != null)
            {
                if (cur is FrameworkElement fe)
                {
                    if (fe.FindName(targetName) is QuaraNex bt) return bt;
                }
                cur = VisualTreeHelper.GetParent(cur);
            }
            return null;
        }

        #endregion

        #region Printing Section Handlers

        private void TxtFormatForInvoicePrinting_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is QuaraNex quaraNex)
            {
                var listBox = findSiblingListBox(quaraNex);
                if (listBox != null)
                {
                    // Loaded can fire again for the same control, for example after navigating
                    // back, so the list is filled only once.
                    if (listBox.Items.Count == 0)
                    {
                        listBox.Items.Add("STANDARD");
                        // A5 and slip formats are offered only for rep_id 1
                        if (_repid == 1)
                        {
                            listBox.Items.Add("A5 (Half Page)");
                            listBox.Items.Add("Slip 3 inch (GST)");
                            listBox.Items.Add("Slip 4 inch (GST)");
                        }

                        // When the format is frozen, show only the frozen format name.
                        string frozenFormatName = getFrozenFormatNameForListbox();
                        // A frozen format replaces the whole list with its single name. A null
                        // config, a flag that is off, or a slot outside the array all leave the
                        // standard list.
                        if (!string.IsNullOrWhiteSpace(frozenFormatName))
                        {
                            listBox.Items.Clear();
                            listBox.Items.Add(frozenFormatName);
                        }
                    }
                    quaraNex.BoxType = 4;
                    quaraNex.UpdateListBox(listBox);
                    // An empty field defaults to the first listed format, which is the frozen
                    // format name when one is configured.
                    if (string.IsNullOrEmpty(quaraNex.Text))
                    {
                        quaraNex.Text = listBox.Items[0]?.ToString() ?? "STANDARD";
                    }
                }
            }
        }

        /// <summary>Resolves the frozen format name for the Format dropdown
        /// based on CustomActionType. Returns null when the flag is off — dropdown falls back to
        /// the standard options.</summary>
        private string getFrozenFormatNameForListbox()
        {
            if (vm == null) return null;
            VchConfigDTO cfg = vm.VchConfigDto;
            if (cfg == null) return null;
            bool isEmail = vm.CustomActionType == ((int)CustomActionTypesEnum.WhatsAppPDF);
            bool isSms = vm.CustomActionType == ((int)CustomActionTypesEnum.SMS);
            if (isEmail)
            {
                if (!cfg.FreezeEmailFormat) return null;
                // Slot 1 is read through safeArrAt. For example, an array of length 1 gives null,
                // and the dropdown keeps its standard options.
                return safeArrAt(cfg.EmailFormatName, 1);
            }
            if (isSms)
            {
                if (!cfg.FreezeSmsFormat) return null;
                return safeArrAt(cfg.SmsFormatName, 1);
            }
            if (!cfg.FreezePrintFormat) return null;
            // The FA check runs before the inventory check, so a rep id that satisfies both gets
            // the FA format name.
            if (CommonFnc.checkFaVchByRepId(_repid))
            {
                return cfg.FaVchFormatName;
            }
            else if (_repid == (int)RepoptionDocTypeEnum.Inventory)
            {
                return cfg.InvVchFormatName;
            }
            // Any other doc → DocFormatNames[slot]
            return safeArrAt(cfg.DocFormatNames, vm != null ? vm.DocFormatSlot : 1);
        }

        /// <summary>Bounds-safe array index helper — frozen DTO arrays may be shorter than
        /// the slot we ask for.</summary>
        private static string safeArrAt(string[] arr, int idx)
        {
            // Any null array, negative index or index at or past Length returns null instead of
            // throwing.
            if (arr == null || idx < 0 || idx >= arr.Length) return null;
            return arr[idx];
        }

        private void LstFormatForInvoicePrinting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handler cleared as processing is moved to ViewModel on print click
        }

        private void TxtPrintPaymentAdviceFor_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is QuaraNex quaraNex)
            {
                var listBox = findSiblingListBox(quaraNex);
                if (listBox != null)
                {
                    if (listBox.Items.Count == 0)
                    {
                        listBox.Items.Add("With Account Amount");
                        listBox.Items.Add("With Voucher Amount");
                        listBox.Items.Add("With Cash/Bank Amount");
                        listBox.Items.Add("for Individual Account");
                    }
                    quaraNex.BoxType = 4;
                    quaraNex.UpdateListBox(listBox);
                    if (string.IsNullOrEmpty(quaraNex.Text))
                    {
                        quaraNex.Text = "With Account Amount";
                    }
                }
            }
        }

        private void LstPrintPaymentAdviceFor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handler cleared as processing is moved to ViewModel on print click
        }

        private void TxtSortAccounts_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is QuaraNex quaraNex)
            {
                var listBox = findSiblingListBox(quaraNex);
                if (listBox != null)
                {
                    if (listBox.Items.Count == 0)
                    {
                        listBox.Items.Add("None");
                        listBox.Items.Add("Debit First");
                        listBox.Items.Add("Credit First");
                    }
                    quaraNex.BoxType = 4;
                    quaraNex.UpdateListBox(listBox);
                    if (string.IsNullOrEmpty(quaraNex.Text))
                    {
                        quaraNex.Text = "None";
                    }
                }
            }
        }

        private void LstSortAccounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handler cleared as processing is moved to ViewModel on print click
        }

        private void TxtDSCPrinting_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is QuaraNex quaraNex)
            {
                var listBox = findSiblingListBox(quaraNex);
                if (listBox != null)
                {
                    if (listBox.Items.Count == 0)
                    {
                        listBox.Items.Add("Yes");
                        listBox.Items.Add("No");
                    }
                    quaraNex.BoxType = 4;
                    quaraNex.UpdateListBox(listBox);
                    if (string.IsNullOrEmpty(quaraNex.Text))
                    {
                        quaraNex.Text = "No";
                    }
                }
            }
        }

        private void LstDSCPrinting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handler cleared as processing is moved to ViewModel on print click
        }

        private void TxtPrinterDriver_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is QuaraNex quaraNex)
            {
                // Track for focus requests from the view model
                if (!_printerDriverFields.Contains(quaraNex))
                {
                    _printerDriverFields.Add(quaraNex);

                    // Remove from list when the control is unloaded (e.g., layout change)
                    RoutedEventHandler unloadedHandler = null;
                    unloadedHandler = (s, ev) =>
                    {
                        _printerDriverFields.Remove(quaraNex);
                        // The handler detaches itself, so a control that is loaded and unloaded
                        // repeatedly is removed once per unload and re-added on its next load.
                        quaraNex.Unloaded -= unloadedHandler;
                    };
                    quaraNex.Unloaded += unloadedHandler;
                }

                var listBox = findSiblingListBox(quaraNex);
                if (listBox != null)
                {
                    if (listBox.Items.Count == 0)
                    {
                        try
                        {
                            // If enumerating installed printers throws, a "Default Printer" entry
                            // is appended. Any names added before the failure stay in the list.
                            foreach (string printerName in PrinterSettings.InstalledPrinters)
                            {
                                listBox.Items.Add(printerName);
                            }
                        }
                        catch (Exception)
                        {
                            listBox.Items.Add("Default Printer");
                        }
                    }

                    // Configure for multiple suggestions display
                    quaraNex.MaxElmt = 10;
                    quaraNex.ShowListAtStartup = true;

                    quaraNex.BoxType = 4;
                    quaraNex.UpdateListBox(listBox);
                }
            }
        }

        private void onFocusPrinterDriver(PrintingSectionViewModel section)
        {
            try
            {
                // Pick the QuaraNex belonging to THIS section (matched by DataContext),
                // with a fallback to any visible QuaraNex for safety.
                QuaraNex target = null;
                QuaraNex anyVisible = null;
                // A field whose DataContext is the requested section, compared by reference, is
                // preferred. Otherwise the first visible field is used. Hidden fields are never
                // chosen.
                foreach (var bt in _printerDriverFields)
                {
                    if (bt == null || !bt.IsVisible) continue;
                    if (anyVisible == null) anyVisible = bt;
                    if (section != null && bt.DataContext == section) { target = bt; break; }
                }
                target = target ?? anyVisible;
                if (target == null) return;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Visibility is checked again because it can change before this
                        // Loaded-priority call runs.
                        if (target.IsVisible)
                        {
                            target.Focus();
                            Keyboard.Focus(target);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonFnc.logErrorToFile("FrmRepoption.onFocusPrinterDriver.inner", "error : " + ex.Message, ex);
                    }
                }), System.Windows.Threading.DispatcherPriority.Loaded);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmRepoption.onFocusPrinterDriver", "error : " + ex.Message, ex);
            }
        }

        private void LstPrinterDriver_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion

        #region Barcode Section Handlers

        private void TxtBarcodeFormat_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is QuaraNex quaraNex)) return;
                var listBox = findSiblingListBox(quaraNex);
                if (listBox == null) return;

                if (listBox.Items.Count == 0)
                {
                    // Fill the suggestion list from the section's barcode formats.
                    var vmSection = quaraNex.DataContext as PrintingSectionViewModel;
                    if (vmSection != null && vmSection.BarcodeFormatList != null)
                    {
                        foreach (string fmt in vmSection.BarcodeFormatList)
                            listBox.Items.Add(fmt);
                    }
                }

                quaraNex.MaxElmt = 10;
                quaraNex.ShowListAtStartup = true;
                quaraNex.BoxType = 4;
                quaraNex.UpdateListBox(listBox);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmRepoption.TxtBarcodeFormat_Loaded", "error : " + ex.Message, ex);
            }
        }

        private void LstBarcodeFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handler cleared as processing is moved to ViewModel on print click
        }

        private void TxtItemRange_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!(sender is QuaraNex quaraNex)) return;
                var listBox = findSiblingListBox(quaraNex);
                if (listBox == null) return;

                if (listBox.Items.Count == 0)
                {
                    // ItemRange follows the same rule as Barcode Format: no section view model or
                    // no list means no suggestions.
                    var vmSection = quaraNex.DataContext as PrintingSectionViewModel;
                    if (vmSection != null && vmSection.ItemRangeList != null)
                    {
                        foreach (string range in vmSection.ItemRangeList)
                            listBox.Items.Add(range);
                    }
                }

                quaraNex.MaxElmt = 10;
                quaraNex.ShowListAtStartup = true;
                quaraNex.BoxType = 4;
                quaraNex.UpdateListBox(listBox);

                // Master Mode pickers are hidden until ItemRange resolves to 'One Item' /
                // 'Group of Items'. When it does, move focus onto the matching picker so the
                // user can start typing immediately.
                //
                // handled=true on PreviewLostKeyboardFocus keeps focus on ItemRange while the
                // redirect is pending, so no keystroke leaks to another control in between.
                object vmObj = quaraNex.DataContext;
                var sectionVm = vmObj as PrintingSectionViewModel;
                if (sectionVm != null)
                {
                    var pendingRedirect = false;

                    KeyboardFocusChangedEventHandler focusLossHandler = (s2, ev) =>
                    {
                        if (pendingRedirect) ev.Handled = true;
                    };
                    quaraNex.PreviewLostKeyboardFocus += focusLossHandler;

                    PropertyChangedEventHandler handler = (s2, ev) =>
                    {
                        // This is an ordinal match on the property name string. Renaming ItemRange
                        // in the view model silently stops the redirect.
                        if (!string.Equals(ev.PropertyName, "ItemRange", StringComparison.Ordinal)) return;

                        string targetName = null;
                        // Only these two values, ignoring case, pick a target. Any other range
                        // leaves focus where it is.
                        if (string.Equals(sectionVm.ItemRange, "One Item", StringComparison.OrdinalIgnoreCase))
                            targetName = "TxtMasterItem";
                        else if (string.Equals(sectionVm.ItemRange, "Group of Items", StringComparison.OrdinalIgnoreCase))
                            targetName = "TxtMasterGroup";
                        if (targetName == null) return;

                        // Each item of the ItemsControl has its own template name scope. Climbing
                        // from this QuaraNex finds the picker of the same section, not one with
                        // the same name in another section.
                        var target = ResolveSameSectionQuaraNex(quaraNex, targetName);
                        if (target == null) return;

                        // The flag is raised before the redirect is queued and is cleared either
                        // in the finally of the second pass or in the outer catch. Blocking focus
                        // loss therefore lasts for one redirect attempt only.
                        pendingRedirect = true;
                        quaraNex.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                // The redirect only fires while focus is still inside ItemRange. A
                                // programmatic change to ItemRange while the user is elsewhere
                                // does not pull focus away.
                                if (quaraNex.IsKeyboardFocusWithin && target.IsVisible)
                                {
                                    target.Focus();
                                    Keyboard.Focus(target);
                                }
                                // This second pass runs at Input priority, which is below Loaded,
                                // so it runs after the first pass and after any pending layout.
                                // That gives the Master Mode grid time to turn visible once the
                                // DataTrigger reacts.
                                quaraNex.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        // Second pass in case the first focus attempt did not take.
                                        if (quaraNex.IsKeyboardFocusWithin && target.IsVisible && !target.IsKeyboardFocusWithin)
                                        {
                                            target.Focus();
                                            Keyboard.Focus(target);
                                        }
                                    }
                                    catch (Exception ex2)
                                    {
                                        CommonFnc.logErrorToFile("FrmRepoption.ItemRange.focusShift.inner", "error : " + ex2.Message, ex2);
                                    }
                                    finally { pendingRedirect = false; }
                                }), System.Windows.Threading.DispatcherPriority.Input);
                            }
                            catch (Exception ex)
                            {
                                CommonFnc.logErrorToFile("FrmRepoption.ItemRange.focusShift", "error : " + ex.Message, ex);
                                pendingRedirect = false;
                            }
                        }), System.Windows.Threading.DispatcherPriority.Loaded);
                    };
                    // The section view model can outlive this control, so the subscription is
                    // removed on Unloaded. Without that, the handler keeps the control reachable
                    // and would redirect focus for a detached field.
                    sectionVm.PropertyChanged += handler;

                    RoutedEventHandler unloadedHandler = null;
                    // The handler detaches itself, so it runs once per load. A later Loaded adds a
                    // fresh set of handlers.
                    unloadedHandler = (s3, ev) =>
                    {
                        try { sectionVm.PropertyChanged -= handler; } catch { }
                        try { quaraNex.PreviewLostKeyboardFocus -= focusLossHandler; } catch { }
                        quaraNex.Unloaded -= unloadedHandler;
                    };
                    quaraNex.Unloaded += unloadedHandler;
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmRepoption.TxtItemRange_Loaded", "error : " + ex.Message, ex);
            }
        }

        private void LstItemRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        // ---- Master Mode pickers (Master Item / Master Group) ----
        // Visibility is gated by PrintingSectionViewModel.ShowMasterModeBarcodeLayout (XAML DataTriggers).
        // Suggestions come from a CBrHelp1 browse provider.
        private void TxtMasterItem_Loaded(object sender, RoutedEventArgs e) =>
            setupMasterPicker(sender as QuaraNex, masterType: 6, recType: (int)Help1RecordType.BarcodeMaster);

        private void TxtMasterGroup_Loaded(object sender, RoutedEventArgs e) =>
            setupMasterPicker(sender as QuaraNex, masterType: 5, recType: (int)Help1RecordType.GroupMaster);

        private void setupMasterPicker(QuaraNex quaraNex, int masterType, int recType)
        {
            try
            {
                // Setup happens only if the section is already in master mode when this field
                // loads.
                if (quaraNex == null) return;
                // Only set up the picker when the section is in master mode.
                var sectionVm = quaraNex.DataContext as PrintingSectionViewModel;
                if (sectionVm == null || !sectionVm.ShowMasterModeBarcodeLayout) return;

                var listBox = findSiblingListBox(quaraNex);
                if (listBox == null) return;

                var helpProvider = new CBrHelp1 { MaxElmt = 5, RecType = recType };

                listBox.Visibility = Visibility.Visible;
                // Unlike the other fields, this list is cleared and a new browse provider is
                // attached on every load.
                listBox.Items.Clear();

                quaraNex.BoxType = 5;
                quaraNex.MasterType = masterType;
                quaraNex.MaxChar = 40;
                quaraNex.UpdateBrowse(helpProvider, false);
                quaraNex.UpdateListBox(listBox);
                quaraNex.ShowListAtStartup = true;
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmRepoption.setupMasterPicker", "error : " + ex.Message, ex);
            }
        }

        private void LstMasterItem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void LstMasterGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        #endregion
    }
}
