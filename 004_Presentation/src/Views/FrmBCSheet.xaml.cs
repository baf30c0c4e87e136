/*
 * Code-behind for a page that edits the format named by the constructor argument, with its view
 * model as DataContext. Keys are caught twice: in the page's PreviewKeyDown, and by a window-level
 * KeyDown handler that is hooked on Loaded and unhooked on Unloaded. Escape asks to quit, F2 runs
 * SaveCommand, and Alt+L runs ConfigureLabelCommand. The two label text fields hand Enter/Tab
 * validation to the view model, which can ask for focus on either by name. Each QuaraNex dropdown
 * fills the ListBox in its sibling Popup when it loads, and the paper-type list is refilled
 * whenever the view model reports a new PaperTypeList.
 */
using Controller.Helpers;
using Presentation.ViewModels;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class FrmBCSheet : Page
    {
        /// <summary>
        /// Built once in the constructor and also set as DataContext, so bindings and these
        /// handlers share one instance.
        /// </summary>
        private FrmBCSheetViewModel vm;

        // Window-level Escape/F2 fallback (works even if focus is deep in ListBox item visuals).
        private KeyEventHandler _windowKeyDownHandler;
        /// <summary>
        /// Kept so that Unloaded removes the handler from the exact window it was added to, rather
        /// than looking the window up again.
        /// </summary>
        private Window _hostWindowForKeys;

        /// <summary>
        /// formatName is passed unchanged to the view model, which decides what it loads.
        /// </summary>
        public FrmBCSheet(string formatName)
        {
            InitializeComponent();

            // ✅ Attach ThemeManager to this page
            Services.ThemeManager.Attach(this);

            // InitializeComponent has already run here, so named controls such as TxtLabelHeight
            // exist when their events are hooked below.
            vm = new FrmBCSheetViewModel(formatName);
            DataContext = vm;

            // A close request from the view model takes the same confirmation path as Escape, so
            // it never navigates back without asking.
            vm.CloseRequested += (s, e) => confirmAndClose();
            // Only PaperTypeList notifications are acted on, in vm_PropertyChanged.
            vm.PropertyChanged += vm_PropertyChanged;

            // ✅ ENTER/TAB validation and focus management for text fields
            TxtLabelHeight.ValidateEntry += TxtLabelHeight_ValidateEntry;
            TxtLabelWidth.ValidateEntry += TxtLabelWidth_ValidateEntry;
            // The view model names the field as a string, and only "LabelHeight" and "LabelWidth"
            // are recognised.
            vm.FocusFieldRequested += vm_FocusFieldRequested;
            
            // PreviewKeyDown tunnels, so the page sees these keys before the focused child control
            // does.
            PreviewKeyDown += Page_PreviewKeyDown;
            // The window hook waits for Loaded because Window.GetWindow returns null until the
            // page is inside a window.
            Loaded += FrmBCSheet_Loaded_HookKeys;
            Unloaded += FrmBCSheet_Unloaded_UnhookKeys;
        }

        /// <summary>
        /// The null check keeps a second Loaded from adding a duplicate handler. If no window is
        /// found yet, nothing is stored, so a later Loaded can still hook.
        /// </summary>
        private void FrmBCSheet_Loaded_HookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_windowKeyDownHandler != null) return;

                var w = Window.GetWindow(this);
                if (w == null) return;

                _windowKeyDownHandler = (s, ev) => Window_KeyDown_EscapeOrF2(s, ev);
                _hostWindowForKeys = w;
                // The two-argument AddHandler skips events already marked handled. A key that
                // Page_PreviewKeyDown handled also arrives handled in KeyDown, so Escape and F2 do
                // not run twice.
                w.AddHandler(Keyboard.KeyDownEvent, _windowKeyDownHandler);
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.HookKeys", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Removes the handler and clears both fields, so a later Loaded hooks afresh. Failures
        /// during unhooking are swallowed.
        /// </summary>
        private void FrmBCSheet_Unloaded_UnhookKeys(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_windowKeyDownHandler != null && _hostWindowForKeys != null)
                {
                    _hostWindowForKeys.RemoveHandler(Keyboard.KeyDownEvent, _windowKeyDownHandler);
                }
                _windowKeyDownHandler = null;
                _hostWindowForKeys = null;
            }
            catch
            {
                // ignore
            }
        }

        /// <summary>
        /// Escape is always consumed and triggers the quit prompt. F2 is marked handled only when
        /// SaveCommand actually ran, unlike the page-level handler, which consumes F2 either way.
        /// </summary>
        private void Window_KeyDown_EscapeOrF2(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    confirmAndClose();
                    return;
                }
                if (e.Key == Key.F2)
                {
                    if (vm?.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.Window_KeyDown", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// While the navigation service suppresses field validation, any entry is accepted.
        /// Otherwise the view model decides, and a null view model counts as valid.
        /// </summary>
        private void TxtLabelHeight_ValidateEntry(object sender, Controls.ValidateEntryEventArgs e)
        {
            if (Presentation.Services.NavigationService.Instance.SuppressFieldValidation) { e.IsValid = true; return; }
            e.IsValid = vm?.validateLabelHeight() ?? true;
        }

        private void TxtLabelWidth_ValidateEntry(object sender, Controls.ValidateEntryEventArgs e)
        {
            if (Presentation.Services.NavigationService.Instance.SuppressFieldValidation) { e.IsValid = true; return; }
            e.IsValid = vm?.validateLabelWidth() ?? true;
        }

        /// <summary>
        /// Names other than the two known fields are ignored. A Focus call that throws is logged,
        /// not rethrown.
        /// </summary>
        private void vm_FocusFieldRequested(string fieldName)
        {
            try
            {
                if (fieldName == "LabelHeight")
                {
                    TxtLabelHeight?.Focus();
                }
                else if (fieldName == "LabelWidth")
                {
                    TxtLabelWidth?.Focus();
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.vm_FocusFieldRequested", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Answering no leaves the page as it is. Errors from the prompt or from navigation are
        /// logged and not rethrown.
        /// </summary>
        private void confirmAndClose()
        {
            try
            {
                if (Services.PopupService.Instance.AskYesNo("Do you want to quit?", "Quit"))
                {
                    Services.NavigationService.Instance.GoBack();
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.confirmAndClose", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs on every view-model property change but ignores all names except PaperTypeList.
        /// </summary>
        private void vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(FrmBCSheetViewModel.PaperTypeList))
                {
                    refillPaperTypeList();
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.vm_PropertyChanged", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Items are copied into LstPaperType rather than bound. Clearing first means repeated
        /// notifications replace the entries instead of appending duplicates. If PaperTypeList is
        /// null, the old items stay.
        /// </summary>
        private void refillPaperTypeList()
        {
            try
            {
                if (LstPaperType == null || vm?.PaperTypeList == null) return;
                
                LstPaperType.Items.Clear();
                foreach (var item in vm.PaperTypeList)
                {
                    LstPaperType.Items.Add(item);
                }
                
                // Force the QuaraNex control to recalculate its filter
                TxtPaperType?.ResetFilterCache();
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.refillPaperTypeList", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Escape and F2 return right after handling, so they never reach the Alt+L check.
        /// </summary>
        private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Escape → Go Back
                if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    confirmAndClose();
                    return;
                }

                // F2 → Save
                if (e.Key == Key.F2)
                {
                    // As in the window-level fallback, SaveCommand runs only when CanExecute
                    // allows it.
                    if (vm?.SaveCommand != null && vm.SaveCommand.CanExecute(null))
                        vm.SaveCommand.Execute(null);
                    // F2 is consumed even when CanExecute is false, so it goes no further to child
                    // controls or the window handler.
                    e.Handled = true;
                    return;
                }

                // ALT+L -> Configure Labels
                var key = (e.Key == Key.System ? e.SystemKey : e.Key);
                // While Alt is held, WPF reports Key.System and puts the real key in SystemKey,
                // hence the mapping above. For example, Alt+L arrives as Key.System with SystemKey
                // L and is matched here. ConfigureLabelCommand runs without a CanExecute check.
                if (key == Key.L && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                {
                    vm?.ConfigureLabelCommand?.Execute(null);
                    e.Handled = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.Page_PreviewKeyDown", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Every dropdown Loaded handler below follows one sequence: find the sibling ListBox, fill
        /// it only if it is empty, then set BoxType and call UpdateListBox. If no sibling ListBox
        /// is found, the control is left untouched.
        /// </summary>
        private void TxtSheetType_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Controls.QuaraNex quaraNex)
                {
                    var listBox = findSiblingListBox(quaraNex);
                    if (listBox != null)
                    {
                        // Filling only an empty list keeps a repeated Loaded, for instance after
                        // navigating back, from adding every item again.
                        if (listBox.Items.Count == 0)
                        {
                            if (vm?.SheetTypeList != null)
                            {
                                foreach (var item in vm.SheetTypeList)
                                {
                                    listBox.Items.Add(item);
                                }
                            }
                        }
                        // BoxType is set before UpdateListBox, with the same value of 4 that every
                        // dropdown handler here uses.
                        quaraNex.BoxType = 4;
                        quaraNex.UpdateListBox(listBox);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.TxtSheetType_Loaded", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Entries come from the printers installed on the machine, not from the view model.
        /// </summary>
        private void TxtPrinterDriver_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Controls.QuaraNex quaraNex)
                {
                    var listBox = findSiblingListBox(quaraNex);
                    if (listBox != null)
                    {
                        if (listBox.Items.Count == 0)
                        {
                            try
                            {
                                // PrinterSettings.InstalledPrinters yields printer names as
                                // strings. With no printers installed, the list stays empty.
                                foreach (string printerName in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                                {
                                    listBox.Items.Add(printerName);
                                }
                            }
                            catch
                            {
                                // If enumeration throws partway, the names already added stay and
                                // "Default Printer" is appended after them.
                                listBox.Items.Add("Default Printer");
                            }
                        }
                        quaraNex.BoxType = 4;
                        quaraNex.UpdateListBox(listBox);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.TxtPrinterDriver_Loaded", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Same sequence as the sheet-type dropdown, fed from ScaleModeList.
        /// </summary>
        private void TxtScaleMode_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Controls.QuaraNex quaraNex)
                {
                    var listBox = findSiblingListBox(quaraNex);
                    if (listBox != null)
                    {
                        if (listBox.Items.Count == 0)
                        {
                            if (vm?.ScaleModeList != null)
                            {
                                foreach (var item in vm.ScaleModeList)
                                {
                                    listBox.Items.Add(item);
                                }
                            }
                        }
                        quaraNex.BoxType = 4;
                        quaraNex.UpdateListBox(listBox);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.TxtScaleMode_Loaded", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Only the first fill happens here. Later PaperTypeList changes go through
        /// refillPaperTypeList.
        /// </summary>
        private void TxtPaperType_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Controls.QuaraNex quaraNex)
                {
                    var listBox = findSiblingListBox(quaraNex);
                    if (listBox != null)
                    {
                        if (listBox.Items.Count == 0)
                        {
                            if (vm?.PaperTypeList != null)
                            {
                                foreach (var item in vm.PaperTypeList)
                                {
                                    listBox.Items.Add(item);
                                }
                            }
                        }
                        quaraNex.BoxType = 4;
                        quaraNex.UpdateListBox(listBox);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.TxtPaperType_Loaded", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Same sequence, fed from BarCodeTypeList.
        /// </summary>
        private void TxtBarCodeType_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Controls.QuaraNex quaraNex)
                {
                    var listBox = findSiblingListBox(quaraNex);
                    if (listBox != null)
                    {
                        if (listBox.Items.Count == 0)
                        {
                            if (vm?.BarCodeTypeList != null)
                            {
                                foreach (var item in vm.BarCodeTypeList)
                                {
                                    listBox.Items.Add(item);
                                }
                            }
                        }
                        quaraNex.BoxType = 4;
                        quaraNex.UpdateListBox(listBox);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.TxtBarCodeType_Loaded", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Same sequence, fed from SheetForPrintingList.
        /// </summary>
        private void TxtSheetForPrinting_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Controls.QuaraNex quaraNex)
                {
                    var listBox = findSiblingListBox(quaraNex);
                    if (listBox != null)
                    {
                        if (listBox.Items.Count == 0)
                        {
                            if (vm?.SheetForPrintingList != null)
                            {
                                foreach (var item in vm.SheetForPrintingList)
                                {
                                    listBox.Items.Add(item);
                                }
                            }
                        }
                        quaraNex.BoxType = 4;
                        quaraNex.UpdateListBox(listBox);
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.TxtSheetForPrinting_Loaded", "error : " + ex.Message, ex);
            }
        }

        /// <summary>
        /// This depends on the XAML layout: the QuaraNex sits directly in a StackPanel whose
        /// sibling Popup holds a Border holding a ListBox. The first match is returned, and null is
        /// returned if the layout differs or the lookup throws.
        /// </summary>
        private ListBox findSiblingListBox(Controls.QuaraNex quaraNex)
        {
            try
            {
                // Only a StackPanel as the direct parent is searched. Any other parent type
                // returns null at once.
                if (quaraNex.Parent is StackPanel parent)
                {
                    // Children are scanned in order, and a Popup holding anything other than a
                    // Border with a ListBox is skipped.
                    foreach (var child in parent.Children)
                    {
                        if (child is Popup popup)
                        {
                            if (popup.Child is Border border)
                            {
                                if (border.Child is ListBox listBox)
                                {
                                    return listBox;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CommonFnc.logErrorToFile("FrmBCSheet.findSiblingListBox", "error : " + ex.Message, ex);
            }
            return null;
        }
    }
}
