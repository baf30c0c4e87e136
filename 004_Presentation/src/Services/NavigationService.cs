using System;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Presentation.Views;
using Controller.Constants;

namespace Presentation.Services
{
    /// <summary>
    /// Singleton that owns the main frame's page history in _pageHistory, with the last entry being
    /// the page on screen, and keeps WPF's own journal empty.
    /// </summary>
    public class NavigationService : INavigationService
    {
        private static NavigationService _instance;
        private static readonly object _lock = new object();
        private Frame frame;
        /// <summary>
        /// One-shot flag set around frame.Navigate calls made here, so the Navigating handler skips
        /// the quit prompt for them.
        /// </summary>
        private bool _isInternalNavigation = false;
        private bool _suppressQuitPrompt = false;
        /// <summary>
        /// Set before a back navigation so the next Navigated event raises NavigatedBack with that
        /// page's sidebar code.
        /// </summary>
        private bool _isBackNavigation = false;
        private string _pendingSideBarCode = null;
        private bool _pendingIsPlus = false;

        public event EventHandler<(string sibling, bool isPlus)> NavigatedBack;

        // Per-page sidebar tracking: maps page hash code -> (code, isPlus)
        private readonly Dictionary<int, (string code, bool isPlus)> _pageToSideBarCode = new();
        private readonly List<Page> _pageHistory = new();

        private bool _isNavigating = false;
        public bool IsNavigating => _isNavigating;
        
        /// <summary>Set true while a new page is being navigated to; reset once the page has loaded.</summary>
        public bool SuppressFieldValidation { get; set; } = false;

        /// <summary>
        /// Gets the current page type
        /// </summary>
        public Type? CurrentPageType { get; private set; }

        public object? CurrentContent => frame?.Content;

        private NavigationService() { }

        /// <summary>Returns an empty themed page for branch-tagged users, the dashboard graph when the data dashboard is enabled, else the dashboard page.</summary>
        public static System.Windows.Controls.Page landingPage()
        {
            // Branch-tagged users get an empty page rather than a dashboard.
            if (isBranchTaggedUser())
                return ThemeManager.CreateThemedEmptyPage();

            if (Controller.Registry.ServiceRegistry.Resolve<Controller.Interfaces.IDashboardRepository>().showDataDashboard())
                return new Views.frmDashboardGraph();

            return new Views.frmDashBoard();
        }

        private static bool isBranchTaggedUser()
        {
            // Any failure reading the session or policy counts as not branch-tagged, so the
            // landing page still loads.
            try
            {
                if (!Domain.Users.Core.UserSession.isInitialized)
                    return false;
                return Domain.Users.Policies.GeneralPermissionPolicy.isBranchTagged().Invoke();
            }
            catch
            {
                return false;
            }
        }

        public static NavigationService Instance
        {
            get
            {
                // Double-checked locking so only one instance is created even if two threads ask
                // at once.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new NavigationService();
                        }
                    }
                }
                return _instance;
            }
        }


        /// <summary>
        /// True whenever the current page is in history, so it can be true with only the page on
        /// screen.
        /// </summary>
        public bool CanGoBack => _pageHistory.Count > 0;

        /// <summary>
        /// Called before NavigateTo to associate the next pushed page with a sidebar code.
        /// </summary>
        public void PushSideBarCode(string code, bool isPlus = false)
        {
            // Consumed by the next Navigated event with a page; until then a later call replaces
            // it.
            _pendingSideBarCode = code;
            _pendingIsPlus = isPlus;
        }

        /// <summary>
        /// Removes the last entry from the page history.
        /// </summary>
        public void RemoveLastBackEntry()
        {
            if (_pageHistory.Count > 0)
                _pageHistory.RemoveAt(_pageHistory.Count - 1);
        }

        /// <summary>
        /// Finds the first page of <paramref name="pageType"/> in the current frame content or history.
        /// Returns null if no such page is in the navigation stack.
        /// </summary>
        public Page? FindPage(Type pageType)
        {
            if (pageType == null) return null;
            // The page on screen is matched first, then history from newest to oldest.
            if (frame?.Content is Page current && current.GetType() == pageType) return current;
            for (var i = _pageHistory.Count - 1; i >= 0; i--)
                if (_pageHistory[i].GetType() == pageType)
                    return _pageHistory[i];
            return null;
        }

        /// <summary>
        /// Brings <paramref name="page"/> to the front. If the page is already the current frame content,
        /// older duplicate entries of it are removed from history — no page re-creation.
        /// Otherwise it is removed from history so it can be re-pushed at the top.
        /// </summary>
        public void BringToFront(Page page)
        {
            if (frame == null || page == null) return;

            // If the page is already shown, only its newest history entry is kept.
            if (frame.Content == page)
            {
                // Already visible — drop older duplicates of it from the stack
                for (var i = _pageHistory.Count - 1; i >= 0; i--)
                {
                    if (_pageHistory[i] == page && i != _pageHistory.Count - 1)
                        _pageHistory.RemoveAt(i);
                }
                return;
            }

            // Remove from deeper history position then navigate normally
            for (var i = _pageHistory.Count - 1; i >= 0; i--)
            {
                if (_pageHistory[i] == page)
                    _pageHistory.RemoveAt(i);
            }
            // Every older entry for the page is removed first so NavigateTo pushes a single entry
            // at the top.
            NavigateTo(page);
        }

        /// <summary>
        /// Hides the hosted WebView of the outgoing page before the frame navigates away,
        /// so the incoming page is not drawn beneath it.
        /// </summary>
        private void HideOutgoingWindowedHwnd()
        {
            var content = frame?.Content;
            // Hosted WebViews draw above WPF content, so they are hidden before the frame changes
            // page.
            if (!IsAirspacePage(content)) return;
            (content as PrintPreviewPage)?.HideHostedWebView();
            (content as FrmVideoPlayer)?.HideHostedWebView();
        }

        private static bool IsAirspacePage(object content)
        {
            return content is PrintPreviewPage || content is FrmVideoPlayer;
        }

        /// <summary>
        /// Hides the hosted WebView of the current page. Refcounted: nested suspend calls only
        /// fully resume preview after the matching number of resume calls.
        /// Safe no-op when the current page hosts no WebView.
        /// </summary>
        public void SuspendPagePreview()
        {
            // The count rises even when no WebView page is shown, so every suspend call still
            // needs a matching resume.
            _pagePreviewSuspendCount++;
            var content = frame?.Content;
            if (!IsAirspacePage(content)) return;
            (content as PrintPreviewPage)?.HideHostedWebView();
            (content as FrmVideoPlayer)?.HideHostedWebView();
        }

        /// <summary>
        /// Decrements the suspend refcount. Restores the WebView2 only when the count reaches zero.
        /// </summary>
        public void ResumePagePreview()
        {
            // The count never drops below zero, so extra resume calls do nothing harmful.
            if (_pagePreviewSuspendCount > 0) _pagePreviewSuspendCount--;
            if (_pagePreviewSuspendCount == 0)
            {
                var content = frame?.Content;
                if (!IsAirspacePage(content)) return;
                (content as PrintPreviewPage)?.RestoreHostedWebView();
                (content as FrmVideoPlayer)?.RestoreHostedWebView();
            }
        }

        public void GoBack()
        {
            if (frame != null && _pageHistory.Count > 0)
            {
                // The outgoing page's WebView is hidden before its history entry is removed and
                // the frame moves.
                HideOutgoingWindowedHwnd();
                // Remove current page from history stack
                _pageHistory.RemoveAt(_pageHistory.Count - 1);

                Page target = ThemeManager.CreateThemedEmptyPage();

                // Going back from the last page loads the landing page as the new base entry, but
                // only when a user is logged in.
                if (_pageHistory.Count == 0)
                {
                    // With no user logged in, history is left empty and the frame keeps showing
                    // the old page.
                    if (!Controller.Constants.GlobalVars.userLoggedIn) return;
                    target = landingPage();
                    _pageHistory.Add(target);
                }
                else
                {
                    target = _pageHistory[_pageHistory.Count - 1];
                }

                _isNavigating = true;
                frame.Navigate(target);
                // These flags are set after Navigate returns, which assumes Navigating and
                // Navigated fire later, asynchronously.
                _isInternalNavigation = true;
                _isBackNavigation = true;

                // The WPF journal is emptied so the system Back gesture cannot bypass
                // _pageHistory.
                ClearWpfJournal();
            }
        }

        public void Initialize(Frame mainFrame)
        {
            if (mainFrame == null)
                throw new ArgumentNullException(nameof(mainFrame));

            frame = mainFrame;

            // Disable WPF's native Alt+Left/BrowseBack so only our own logic handles it
            System.Windows.Input.NavigationCommands.BrowseBack.InputGestures.Clear();

            // Hook into frame's Navigated event to track CurrentPageType
            frame.Navigated += (s, e) =>
            {
                var currentPage = frame.Content as Page;
                CurrentPageType = currentPage?.GetType();

                // Capture a form snapshot for Form-mode (Add mode) pages so we can detect
                // real user changes later. Other pages leave the snapshot null.
                var formVm = currentPage?.DataContext;
                // Only Add-mode forms (mode 2) get a snapshot; otherwise it is cleared so an older
                // snapshot cannot be reused.
                if (formVm != null && GetFormMode(formVm) == 2 /* Add */)
                    CaptureFormSnapshot(formVm);
                else
                    ClearFormSnapshot();

                // Store sidebar code for this page instance if one was pushed
                if (_pendingSideBarCode != null && currentPage != null)
                {
                    // The pending code is tied to the page that actually arrived, then cleared so
                    // it is used once.
                    _pageToSideBarCode[currentPage.GetHashCode()] = (_pendingSideBarCode, _pendingIsPlus);
                    _pendingSideBarCode = null;
                    _pendingIsPlus = false;
                }

                // Fire NavigatedBack event for back navigation with the page's stored sidebar code
                if (_isBackNavigation && currentPage != null)
                {
                    _isBackNavigation = false;
                    // A page with no stored code passes (null, false) to the handlers.
                    _pageToSideBarCode.TryGetValue(currentPage.GetHashCode(), out var codeInfo);
                    NavigatedBack?.Invoke(this, codeInfo);
                }

                // Auto-focus first focusable control after page transition completes
                if (currentPage != null)
                {
                    // Focus runs at Loaded priority, after the page's controls exist; validation
                    // suppression is lifted in finally even if focus throws.
                    currentPage.Dispatcher.BeginInvoke(() =>
                    {
                        try
                        {
                            if (!currentPage.IsKeyboardFocusWithin)
                                currentPage.MoveFocus(new System.Windows.Input.TraversalRequest(
                                    System.Windows.Input.FocusNavigationDirection.First));
                        }
                        finally
                        {
                            SuppressFieldValidation = false;
                        }
                    }, System.Windows.Threading.DispatcherPriority.Loaded);
                }
                else
                    SuppressFieldValidation = false;
            };
            
            // Hook into frame's Navigating event to prompt before leaving a form on OS back navigation
            frame.Navigating += (s, e) =>
            {
                // Stays true until this handler returns on every path, so IsNavigating is true
                // only during the decision.
                _isNavigating = true;

                // Internally-initiated transitions set _isInternalNavigation.
                // Clear it and let the transition proceed without any quit-prompt logic.
                if (_isInternalNavigation)
                {
                    // Cleared here so only the one internal navigation skips the checks below.
                    _isInternalNavigation = false; // one-shot
                    _isNavigating = false;
                    return;
                }

                // From here onwards only OS-driven navigations remain.
                if (e.NavigationMode != NavigationMode.Back)
                {
                    _isNavigating = false;
                    return;
                }

                _isBackNavigation = true;

                // A disabled frame lets back navigation through without prompting.
                if (frame.IsEnabled is false)
                {
                    _isNavigating = false;
                    return;
                }

                // One-shot suppression set by SuppressNextQuitPrompt, used up by the first OS back
                // navigation.
                if (_suppressQuitPrompt)
                {
                    _suppressQuitPrompt = false;
                    _isNavigating = false;
                    return;
                }

                // List pages: OS back closes the list silently — no quit prompt.
                var currentPage = frame.Content as Page;
                if (currentPage != null && IsListingPage(currentPage))
                {
                    _isNavigating = false;
                    return;
                }

                // Form pages with data: prompt to quit, except Add-mode forms that are
                // unchanged since the page was entered, which close silently.
                var formVm = currentPage?.DataContext;
                // Forms with no name-like value and no filled row close without a prompt.
                var hasData = GetFormHasData(formVm);
                if (formVm != null && hasData)
                {
                    // Add-mode forms equal to their entry snapshot close silently; any change, or
                    // no snapshot, leads to the prompt.
                    if (GetFormMode(formVm) == 2 /* Add */ && !HasFormChanged(formVm))
                    {
                        ClearFormSnapshot();
                        _isNavigating = false;
                        return;
                    }

                    // Declining cancels the navigation and the page stays on screen.
                    if (!PopupService.Instance.ToQuitMaster("Do you want to quit?", "Quit?"))
                        e.Cancel = true;
                }

                _isNavigating = false;
            };
        }

        public bool IsCurrentPage(Type pageType)
        {
            return CurrentPageType != null && CurrentPageType == pageType;
        }

        public void SuppressNextQuitPrompt()
        {
            _suppressQuitPrompt = true;
        }

        /// <summary>Arms a one-shot suppressor on the next page navigated to via NavigateTo. The first Enter keystroke on that new page is swallowed (Handled=true), so an Enter already consumed on the previous page does not fire Save on the new one.</summary>
        private bool _suppressInitialEnterOnNextPage;
        public void SuppressInitialEnterOnNextNavigation()
        {
            _suppressInitialEnterOnNextPage = true;
        }

        public bool NavigateTo(Page page)
        {
            if (frame == null)
                throw new InvalidOperationException("NavigationService has not been initialized. Call Initialize() first.");

            _isNavigating = true;
            // Lifted by the Navigated handler once the new page has loaded or the frame is empty.
            SuppressFieldValidation = true; // Default: suppress validation on page arrival
            try
            {
                var currentContent = frame.Content;
                HideOutgoingWindowedHwnd();

                // The page type is set before Navigate, and the Navigated event sets it again when
                // the page arrives.
                CurrentPageType = page.GetType();
                // Marks the coming Navigating event as internal so no quit prompt is shown.
                _isInternalNavigation = true;
                // The page is added to history before Navigate, so a cancelled navigation still
                // leaves its entry.
                _pageHistory.Add(page);
                frame.Navigate(page);

                // One-shot suppression armed by callers that just consumed an Enter on an
                // earlier page. Swallow the very first Enter on the new page so it doesn't
                // fire Save. Subsequent keystrokes pass through untouched.
                if (page != null && _suppressInitialEnterOnNextPage)
                {
                    _suppressInitialEnterOnNextPage = false;
                    var suppressTarget = page;
                    System.Windows.Input.KeyEventHandler oneShotEnter = null!;
                    // The handler removes itself on the first key of any kind, so only an Enter
                    // pressed first is swallowed.
                    oneShotEnter = (s, e) =>
                    {
                        suppressTarget.PreviewKeyDown -= oneShotEnter;
                        if (e.Key is System.Windows.Input.Key.Enter or System.Windows.Input.Key.Return)
                            e.Handled = true;
                    };
                    suppressTarget.PreviewKeyDown += oneShotEnter;
                }

                // Reset right after Navigate; the Navigating handler also clears it when it runs.
                _isInternalNavigation = false;

                ClearWpfJournal();
                return true;
            }
            finally
            {
                _isNavigating = false;
            }
        }

        private static readonly string[] ListingPageNames = { "FrmMastListing", "Vch_Listing", "UserListing", "SelectCompany", "FrmOcrBatchScan" };
        private static readonly string[] ReportPageNames = { "ReportGridView", "FrmSelectEWayBillVchs" };

        /// <summary>
        /// Navigates to the voucher list page for the specified voucher type, first showing
        /// the temporary voucher review when it is required.
        /// </summary>
        public void NavigateToVchList(int vchType, bool isChallanMode = false)
        {
            // With series type 1, guarded voucher types show the review before the list is opened.
            if (Controller.Constants.CompSettings.SeriesType == 1 && IsSameSeriesGuardedVchType(vchType))
                Presentation.Helpers.CloudSyncUIHelper.ShowSameSeriesReconcileForm(3, null);

            var dispatcher = System.Windows.Application.Current?.Dispatcher;
            var action = () =>
            {
                var listPage = new Views.Vch_Listing(vchType, isChallanMode);
                NavigateTo(listPage);
            };
            // The list page is opened at Background priority so the review call above gets its
            // turn first; with no application dispatcher it opens now.
            if (dispatcher != null)
                dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, action);
            else
                action();
        }

        private static bool IsSameSeriesGuardedVchType(int vchType)
        {
            // Voucher types that go through the temporary-voucher review when opening their list.
            return vchType == VoucherConstants.SALE || vchType == VoucherConstants.PURCHASE || vchType == VoucherConstants.SALE_RETURN || vchType == VoucherConstants.PURCHASE_RETURN
                || vchType == VoucherConstants.PAYMENT || vchType == VoucherConstants.RECEIPT || vchType == VoucherConstants.SALE_ORDER || vchType == VoucherConstants.SALE_QUOTATION;
        }

        public void NavigateToAndOnReturn(Page page, Action onReturn)
        {
            // The caller's page is recorded before navigating so its return can be recognised.
            var callerContent = frame?.Content;
            NavigateTo(page);
            NavigatedEventHandler? handler = null;
            handler = (s, e) =>
            {
                // The handler stays attached until the frame shows the caller's page again, then
                // runs onReturn once.
                if (frame?.Content != callerContent) return; // not yet back on the caller page
                frame.Navigated -= handler;
                // onReturn runs after the Navigated event finishes rather than inside it.
                frame.Dispatcher.BeginInvoke(() => onReturn?.Invoke(), System.Windows.Threading.DispatcherPriority.Normal);
            };
            frame!.Navigated += handler;
        }
        
        /// <summary>
        /// Clears WPF's internal back-navigation journal without touching our _pageHistory.
        /// This prevents the system Back button from bypassing our navigation logic with its
        /// own JournalEntry entries.
        /// </summary>
        private void ClearWpfJournal()
        {
            try
            {
                // Removes every back entry; exceptions are swallowed so clearing never stops
                // navigation.
                while (frame != null && frame.CanGoBack)
                    frame.RemoveBackEntry();
            }
            catch { /* Silently ignore; some containers may not support RemoveBackEntry */ }
        }

        private bool IsListingPage(Page page)
        {
            var pageName = page.GetType().Name;
            foreach (var name in ListingPageNames)
            {
                // Matched on the simple type name, so any class with one of these names counts as
                // a listing.
                if (pageName == name) return true;
            }
            return false;
        }

        private bool IsReportPage(Page page)
        {
            var pageName = page.GetType().Name;
            foreach (var name in ReportPageNames)
            {
                if (pageName == name) return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if two ViewModels share the same context (if both have backing fields/properties to compare)
        /// </summary>
        private bool HasSameContext(object currentVm, object newVm)
        {
            // A missing ViewModel counts as the same context.
            if (currentVm == null || newVm == null)
                return true;

            var currentType = currentVm.GetType();
            var newType = newVm.GetType();

            // Check backing fields
            foreach (var fieldName in ContextFieldNames)
            {
                var currentField = currentType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
                var newField = newType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);

                // Only names present on both ViewModels are compared; a name on one side only does
                // not count as a difference.
                if (currentField != null && newField != null)
                {
                    var currentValue = currentField.GetValue(currentVm);
                    var newValue = newField.GetValue(newVm);
                    if (!Equals(currentValue, newValue))
                        return false;
                }
            }

            // Check public properties
            foreach (var propName in ContextPropertyNames)
            {
                var currentProp = currentType.GetProperty(propName);
                var newProp = newType.GetProperty(propName);

                if (currentProp != null && newProp != null)
                {
                    var currentValue = currentProp.GetValue(currentVm);
                    var newValue = newProp.GetValue(newVm);
                    if (!Equals(currentValue, newValue))
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the current mode from a ViewModel (2=Add)
        /// Looks for Mode/InputMode property or _mode/m_InputMode/_inputMode field
        /// </summary>
        private int GetFormMode(object? vm)
        {
            // 0 means no mode found; only 2 (Add) changes behaviour here.
            if (vm == null) return 0;

            var vmType = vm.GetType();

            // Try public property first
            foreach (var propName in ModePropertyNames)
            {
                var prop = vmType.GetProperty(propName);
                // Properties are tried before fields, and only int-typed members are read.
                if (prop != null && prop.PropertyType == typeof(int))
                    return (int)prop.GetValue(vm)!;
            }

            // Try backing field
            foreach (var fieldName in ModeFieldNames)
            {
                var field = vmType.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic);
                if (field != null && field.FieldType == typeof(int))
                    return (int)field.GetValue(vm)!;
            }

            return 0;
        }

        /// <summary>
        /// Reads the record identity from a ViewModel via its _vchCode field or VchCode property.
        /// </summary>
        private long GetVchCode(object? vm)
        {
            if (vm == null) return 0;
            var vmType = vm.GetType();

            var field = vmType.GetField("_vchCode", BindingFlags.Instance | BindingFlags.NonPublic);
            if (field != null)
            {
                var v = field.GetValue(vm);
                // Both long and int are accepted; any other type falls through to the property
                // check.
                if (v is long l) return l;
                if (v is int i) return i;
            }

            var prop = vmType.GetProperty("VchCode");
            if (prop != null)
            {
                var v = prop.GetValue(vm);
                if (v is long l) return l;
                if (v is int i) return i;
            }

            return 0;
        }

        /// <summary>
        /// Checks if form VM has data (a name-like field filled OR any list row filled)
        /// </summary>
        private bool GetFormHasData(object? vm)
        {
            if (vm == null) return false;

            var vmType = vm.GetType();

            // Check if a name-like property is filled
            foreach (var propName in DataPropertyNames)
            {
                var prop = vmType.GetProperty(propName);
                if (prop != null && prop.PropertyType == typeof(string))
                {
                    var value = prop.GetValue(vm) as string;
                    if (!string.IsNullOrWhiteSpace(value))
                        return true;
                }
            }

            // Check collections
            foreach (var propName in CollectionPropertyNames)
            {
                var prop = vmType.GetProperty(propName);
                if (prop != null)
                {
                    var collection = prop.GetValue(vm) as System.Collections.IEnumerable;
                    if (collection != null && HasAnyFilledRow(collection))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Generic helper: checks if any row in a collection has non-empty ItemName, AccountName or AccName
        /// </summary>
        private bool HasAnyFilledRow(System.Collections.IEnumerable collection)
        {
            foreach (var row in collection)
            {
                // Null rows are skipped; one row with a non-blank name-like value is enough.
                if (row == null) continue;
                var rowType = row.GetType();

                foreach (var rowDataProp in RowDataPropertyNames)
                {
                    var prop = rowType.GetProperty(rowDataProp);
                    if (prop != null && prop.PropertyType == typeof(string))
                    {
                        var value = prop.GetValue(row) as string;
                        if (!string.IsNullOrWhiteSpace(value))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Clears form VM fields via clearFields() or similar method
        /// </summary>
        private void ClearFormFields(object? vm)
        {
            if (vm == null) return;

            var vmType = vm.GetType();

            // Try each clear method
            foreach (var methodName in ClearMethodNames)
            {
                var method = vmType.GetMethod(methodName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // Only the first parameterless method found in ClearMethodNames is called.
                if (method != null && method.GetParameters().Length == 0)
                {
                    method.Invoke(vm, null);
                    return;
                }
            }
        }

        /// <summary>
        /// Snapshot of the readable scalar properties on a page's VM, taken when the page
        /// enters Add mode. Used on OS back navigation to detect whether the user actually
        /// changed anything before asking to quit.
        /// </summary>
        private Dictionary<string, object?>? _modifyModeSnapshot;

        /// <summary>
        /// Suspend count for <see cref="SuspendPagePreview"/>/<see cref="ResumePagePreview"/>.
        /// While &gt; 0 the current page's WebView host is kept hidden.
        /// </summary>
        private int _pagePreviewSuspendCount;

        private void CaptureFormSnapshot(object? vm)
        {
            // Always start a fresh snapshot even if vm is null. Otherwise stale data from
            // a previous Add page would persist and incorrectly influence the change-check
            // decision on the current page.
            _modifyModeSnapshot = new Dictionary<string, object?>();
            if (vm == null) return;

            foreach (var prop in vm.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!prop.CanRead) continue;
                var type = prop.PropertyType;
                if (type != typeof(string) && !type.IsValueType) continue;
                var name = prop.Name;
                // Names for UI state such as Is*, Has*, *Visible, *Enabled and commands are
                // skipped, so toggling them does not count as a change.
                if (name.StartsWith("Is") || name.StartsWith("Has") || name.EndsWith("Visible") || name.EndsWith("Enabled")
                    || name.EndsWith("Command") || name == "TopMenu")
                    continue;
                // A property that throws when read is left out of the snapshot.
                try { _modifyModeSnapshot[name] = prop.GetValue(vm); } catch { /* skip unreadable */ }
            }
        }

        /// <summary>
        /// Compares the captured snapshot to the VM's current property values. Any mismatch
        /// means the user typed/picked something on this Add page, so the OS Back should
        /// prompt before leaving. If no snapshot was captured (page wasn't in Add mode at
        /// entry) we conservatively return true to keep prompting in unknown situations.
        /// </summary>
        private bool HasFormChanged(object? vm)
        {
            // A missing or empty snapshot counts as changed, so the quit prompt is shown.
            if (_modifyModeSnapshot == null || _modifyModeSnapshot.Count == 0)
                return true;
            if (vm == null)
                return true;

            var vmType = vm.GetType();
            foreach (var kvp in _modifyModeSnapshot)
            {
                var prop = vmType.GetProperty(kvp.Key);
                // Properties missing on the current ViewModel are skipped rather than counted as
                // changes.
                if (prop == null || !prop.CanRead) continue;

                try
                {
                    var current = prop.GetValue(vm);
                    if (!Equals(current, kvp.Value))
                        return true;
                }
                catch
                {
                    // A property that throws on read counts as changed.
                    return true;
                }
            }
            return false;
        }

        private void ClearFormSnapshot()
        {
            _modifyModeSnapshot = null;
        }

        public void ClearContent()
        {
            if (frame == null)
                throw new InvalidOperationException("NavigationService has not been initialized. Call Initialize() first.");

            CurrentPageType = null;
            ClearFormSnapshot();
            // Marks the frame change as internal so no quit prompt appears.
            _isInternalNavigation = true;

            if (_pageHistory.Count > 0)
            {
                // The top history entry is removed and shown, so the frame shows the page that was
                // the current one.
                var previousPage = _pageHistory[_pageHistory.Count - 1];
                _pageHistory.RemoveAt(_pageHistory.Count - 1);
                frame.Navigate(previousPage);
            }
            else
            {
                frame.Navigate(Presentation.Services.ThemeManager.CreateThemedEmptyPage());
            }
            _isInternalNavigation = false;

            ClearWpfJournal();
        }

        /// <summary>
        /// Clears the entire page history stack without navigating, so that stale pages
        /// don't reappear on the next back-navigation.
        /// </summary>
        public void ClearHistory()
        {
            if (frame == null)
                throw new InvalidOperationException("NavigationService has not been initialized. Call Initialize() first.");

            // Report data of pages not on screen is released before history is cleared, while
            // the pages are still reachable.
            disposeReportPages();
            _pageToSideBarCode.Clear();
            _pageHistory.Clear();
            ClearWpfJournal();
        }

        public void ClosePage(Type pageType)
        {
            if (frame == null) return;
            var frameContent = frame.Content as Page;

            if (frameContent != null && frameContent.GetType() == pageType)
            {
                _isInternalNavigation = true;
                CurrentPageType = null;

                // The top entry is removed only if it is of the closed type, so the next page down
                // is shown.
                if (_pageHistory.Count > 0 && _pageHistory[_pageHistory.Count - 1].GetType() == pageType)
                    _pageHistory.RemoveAt(_pageHistory.Count - 1);
                
                if (_pageHistory.Count > 0)
                {
                    var previousPage = _pageHistory[_pageHistory.Count - 1];
                    frame.Navigate(previousPage);
                }
                else
                {
                    // With no history left the frame is emptied and no landing page is loaded.
                    frame.Content = null;
                }

                _isInternalNavigation = false;

                ClearWpfJournal();
            }
            else
            {
                // Not the current frame page — purge from history stack only
                for (var i = _pageHistory.Count - 1; i >= 0; i--)
                {
                    // Only the newest history entry of this type is removed; older ones stay.
                    if (_pageHistory[i].GetType() == pageType)
                    {
                        _pageHistory.RemoveAt(i);
                        break;
                    }
                }
            }
            
        }
        
        public void ClearAll()
        {
            if (frame == null)
                throw new InvalidOperationException("NavigationService has not been initialized. Call Initialize() first.");

            // Report pages in history and the one on screen both release their data before the
            // frame is emptied.
            disposeReportPages();

            // Clear DataContext from current page if it's a ReportGridView
            var currentPage = frame.Content as Page;
            if (currentPage != null)
            {
                var viewModel = currentPage.DataContext as Presentation.ViewModels.Reports.ReportGridViewModel;
                if (viewModel != null)
                {
                    viewModel.ClearReportData();
                    currentPage.DataContext = null;
                }
            }

            CurrentPageType = null;
            _pageToSideBarCode.Clear();
            _pageHistory.Clear();
            _isInternalNavigation = true;
            // The frame is emptied with history cleared, so GoBack has nothing to go to.
            frame.Content = null;
            ClearWpfJournal();
            _isInternalNavigation = false;
        }

        private void disposeReportPages()
        {
            foreach (var page in _pageHistory)
            {
                // Null pages in history and the page on screen are skipped; only
                // ReportGridViewModel contexts are released.
                if (page == null || ReferenceEquals(page, frame?.Content)) continue;
                var viewModel = page?.DataContext as Presentation.ViewModels.Reports.ReportGridViewModel;
                if (viewModel != null)
                {
                    viewModel.ClearReportData();
                    page!.DataContext = null;
                }
            }
        }

        // Context detection: backing fields/properties to compare when checking if new page is same context
        private static readonly string[] ContextFieldNames = { "_masterType", "_vchType", "_headTitle", "_currentMasterType", "_groupCode", "_superUserList", "m_RepID", "_refType" };
        private static readonly string[] ContextPropertyNames = { "MasterType", "VchType", "GrpType", "VoucherType", "FormType", "BillType", "RepID" };

        // Mode detection
        private static readonly string[] ModeFieldNames = { "_mode", "m_InputMode", "_inputMode" };
        private static readonly string[] ModePropertyNames = { "Mode", "InputMode" };

        // Form data detection
        private static readonly string[] DataPropertyNames = { "Name", "AccName", "GroupName", "Party", "CompanyName" };
        private static readonly string[] CollectionPropertyNames = { "Items", "Entries" };
        private static readonly string[] RowDataPropertyNames = { "ItemName", "AccountName", "AccName" };

        // Clear methods
        private static readonly string[] ClearMethodNames = { "clearFields", "initVars", "resetForm" };
    }
}
