/*
 * Drives the GST e-return screens. Each launcher for a specific return checks that a GSTIN is
 * configured, usually asks for an output format, fills a RepOptionsDTO and a list of option IDs,
 * and navigates to frmRepOptionsPage with a callback. When the page confirms, a Process method
 * checks the export folder, serialises the DTO to XML and calls the late-bound
 * ProcessGSTeReturn4SyteRia on a new STA thread, then sends the outcome back through the WPF
 * dispatcher to show popups. Several flows show an error grid whose Proceed button reruns
 * generation; for GSTR-1 and IFF Direct Upload the generated file goes to StartDirectUpload, which
 * picks a GSP and may hand over to UploadGSTR1Data to push the JSON to the GST portal and poll its
 * status. The class holds no fields: state travels in the DTOs and view models captured by the
 * closures, and on most options pages the Modify button queues a fresh launch instead of reusing
 * the edited DTO.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Controller;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Controller.Reports;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Presentation.Commands;
using Presentation.ViewModels;
using Presentation.ViewModels.Reports;
using Presentation.Views;
using Presentation.Views.Reports;
using Enums = Domain.Enums;

namespace Presentation.Services
{
    /// <summary>
    /// Service to handle E-Return functionality including report generation and GSP upload
    /// </summary>
    public static class EReturnLauncher
    {
        #region GSTR-3B eReturn

        /// <summary>
        /// Launch GSTR-3B eReturn with single format option
        /// </summary>
        public static void LaunchGSTR3BEReturn()
        {
            // This check runs before any dialog opens. With no GSTIN the user sees only this
            // warning, and the method returns without building options or navigating anywhere.
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("GSTR-3B eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }
            
            // Everything from building the options to navigating sits in one try block. An
            // exception anywhere in the launch ends in a single error popup, and no page is shown.
            try
            {
                RepOptionsDTO repOpt;
                int btnType;
                List<int> options;
                
                bool canProceedWith = true;
                
                // Each pass builds a fresh DTO, so nothing set during a refused attempt carries
                // into the next one. The loop repeats only when canProceedWith is false at the
                // bottom. In this loop that happens only on the JSON branch when IsBasicOrDemo
                // reports true; a Plain Excel refusal returns out of the whole method instead of
                // looping.
                do
                {
                    repOpt = new RepOptionsDTO();
                    // initRepOptFields resets the new DTO to its defaults first. Every assignment
                    // below overrides one of those defaults, so this call has to stay ahead of
                    // them.
                    CommonFnc.initRepOptFields(repOpt);
                    
                    // ProjectName, CsrName and RepID together pick the report that
                    // ProcessGSTeReturn4SyteRia produces. They must change together.
                    repOpt.ProjectName = "BMBS1";
                    repOpt.CsrName = "CSR_GST3B_wefAug2022"; 
                    repOpt.RepID = 4049;
                    
                    DateTime curDate = DateTime.Now;
                    // The caption is chosen from the year on the machine clock, not from the
                    // report period. From the threshold year onward the plain title is used;
                    // before it, the title with the applicability suffix is used. RepTitle then
                    // copies whichever caption was picked.
                    if (curDate.Year >= 2023)
                    {
                        repOpt.Caption = "GSTR-3B eReturn";
                    }
                    else
                    {
                        repOpt.Caption = "GSTR-3B eReturn (w.e.f Aug 2022)";
                    }
                    repOpt.RepTitle = repOpt.Caption;
                    
                    // Show format selection dialog
                    btnType = ShowFormatSelectionDialog(repOpt.Caption);
                    // The dialog result is read as a one-based button index, with 0 for cancel.
                    // The list depends on DEBUG_MODE. In release it is JSON, Plain Excel, so 2
                    // means Plain Excel. In debug it is JSON, Govt. Template, Plain Excel, so 2
                    // means the template and 3 means Plain Excel. The branches further down rely
                    // on exactly this numbering.
                    if (btnType == 0) return; // Cancel
                    
                    // Configure report options
                    options = new List<int>();
                    // options collects the RepOptions IDs that the options page will show. Each ID
                    // added below is paired with the DTO fields that hold its label and starting
                    // value. The list is rebuilt on every pass of the loop.
                    options.Add((int)Enums.RepOptions.UseStringDates);
                    
                    // The company's return-filing mode picks the period control. Mode 0 shows
                    // start and end dates, mode 2 shows a quarter with its financial year, and any
                    // other value falls to the month picker with ReportDateMode forced to 1. For
                    // example, a stored mode of 3 ends up as ReportDateMode 1 with MonthAndFYear.
                    repOpt.ReportDateMode = CompSettings.ReturnFillingMode;
                    if (repOpt.ReportDateMode == 0)
                    {
                        options.Add((int)Enums.RepOptions.StartDate);
                        options.Add((int)Enums.RepOptions.EndDate);
                        repOpt.ReportDateMode = 0;
                    }
                    else if (repOpt.ReportDateMode == 2)
                    {
                        options.Add((int)Enums.RepOptions.QuarterAndFYear);
                        repOpt.ReportDateMode = 2;
                    }
                    else
                    {
                        options.Add((int)Enums.RepOptions.MonthAndFYear);
                        repOpt.ReportDateMode = 1;
                    }
                    
                    // SetDefaultDates branches on ReportDateMode, so it must run after the mode
                    // above is settled. It overwrites StartDate and EndDate from the last voucher
                    // date, or from quarter 1 in quarter mode.
                    SetDefaultDates(repOpt);
                    
                    // The voucher/bill-date choice starts at "V". Bool1 starts checked and is then
                    // offered with its own label just below.
                    options.Add((int)Enums.RepOptions.VchPurcBillDateChs);
                    repOpt.VchPurcBillDateChs = "V";
                    repOpt.Bool1 = true;
                    
                    options.Add((int)Enums.RepOptions.Bool1);
                    repOpt.strBool1 = "Include Expenses Not Liable to RCM (Daily Limit)?";
                    repOpt.Bool2 = false;
                    
                    options.Add((int)Enums.RepOptions.Bool2);
                    repOpt.strBool2 = "Include Expenses Not Liable to RCM (Not Applicable)?";
                    
                    // Zero-rated taxable values start as a separate line here. The GSTR-1 and IFF
                    // launchers start the same option switched off.
                    options.Add((int)Enums.RepOptions.SeparateTaxableZero);
                    repOpt.SeparateTaxableZero = true;
                    
                    options.Add((int)Enums.RepOptions.Bool4);
                    repOpt.strBool4 = "Show Reverse Charge Sales Invoice as 'Exempt' ?";
                    repOpt.Bool4 = false;
                    repOpt.strBool7 = "Show Purc. Return/Debit Note in Column 4(B)-2";
                    options.Add((int)Enums.RepOptions.Bool7);
                    repOpt.Bool7 = true;
                    
                    // The ITC tagging question appears only when the company requires ITC tagging.
                    // When it is hidden, Bool5 keeps its initRepOptFields value.
                    // ProcessGSTR3BEReturnAfterOptions applies its whole-month date rule only when
                    // Bool5 is true.
                    if (CompSettings.ITCTaggingReq)
                    {
                        options.Add((int)Enums.RepOptions.Bool5);
                        repOpt.strBool5 = "Pick Relevant ITC from 'Monthly ITC Tagging' ?";
                        repOpt.Bool5 = false;
                    }
                    
                    // Only button 3, which is Plain Excel in debug builds, turns Bool3 on and adds
                    // the Bool6 option with its label. Release builds have no button 3, so this
                    // block does not run there.
                    if (btnType == 3)
                    {
                        repOpt.Bool3 = true;
                        repOpt.strBool6 = "Show 'Paid through ITC' Details in Table 6.1 as Feeded";
                        options.Add((int)Enums.RepOptions.Bool6);
                    }
                    
                    // Bool8 starts unchecked. The four amount options added after it hold the
                    // values for the 5.1 table; each starts at 0.0.
                    // ProcessGSTR3BEReturnAfterOptions packs them into GeneralListCol when Bool8
                    // ends up checked.
                    options.Add((int)Enums.RepOptions.Bool8);
                    repOpt.strBool8 = "Enter Values in 5.1 Table (Interest Details)";
                    repOpt.Bool8 = false;
                    
                    options.Add((int)Enums.RepOptions.Amt1);
                    repOpt.strAmt1 = "Integrated Tax";
                    repOpt.Amt1 = 0.0;
                    
                    options.Add((int)Enums.RepOptions.Amt2);
                    repOpt.strAmt2 = "Central Tax";
                    repOpt.Amt2 = 0.0;
                    
                    options.Add((int)Enums.RepOptions.Rate);
                    repOpt.strRate = "State/UT Tax";
                    repOpt.Rate = 0.0;
                    
                    options.Add((int)Enums.RepOptions.DoubleWoZero);
                    repOpt.strDoubleWoZero = "Cess";
                    repOpt.DoubleWoZero = 0.0;
                    
                    options.Add((int)Enums.RepOptions.SpecialCharacter);
                    // Every launcher in this class sets the same special-character string on its
                    // DTO.
                    repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";
                    
                    repOpt.UnloadScreenAfterPrinting = true;
                    repOpt.UseEReturn = true;
                    repOpt.ShowGSTeReturnMsg = true;
                    
                    // canProceedWith is reset to true on each pass, and only a refusal below
                    // clears it. Int1 records the chosen format: 3 for JSON, 1 for the Govt.
                    // template and 2 for Plain Excel. HandleRefundS04CustomAction uses the same
                    // numbering to name the format.
                    canProceedWith = true;
                    string errorMsg = "";
                    if (btnType == 1)
                    {
                        // JSON
                        if (IsBasicOrDemo(out errorMsg))
                        {
                            PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            canProceedWith = false;
                        }
                        else
                        {
                            // JSON is accepted when IsBasicOrDemo reports false. When it reports
                            // true, the warning is shown and the loop runs the format dialog
                            // again.
                            repOpt.Int1 = 3;
                        }
                    }
                    else if (btnType == 2 && GlobalVars.DEBUG_MODE)
                    {
                        // As per Govt Template
                        repOpt.Int1 = 1;
                    }
                    else if (btnType == 2 && !GlobalVars.DEBUG_MODE || btnType == 3) // Plain Excel
                    {
                        // && binds tighter than ||, so the condition reads (button 2 in release)
                        // or button 3. That is Plain Excel under either list: release button 2 and
                        // debug button 3. A refusal from CheckIfAppDetailsValid ends the whole
                        // launch, and its message is shown only when one was given.
                        if (!CheckIfAppDetailsValid(out errorMsg))
                        {
                            canProceedWith = false;
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            }
                            return;
                        }
                        else
                        {
                            repOpt.Int1 = 2;
                        }
                    }
                    
                } while (!canProceedWith);
                
                // After the loop, repOpt holds the accepted pass. Only the Govt. template format
                // gets a template-path option, which starts at the Templates folder beside the
                // application.
                if (repOpt.Int1 == 1) // Govt Template - need template path
                {
                    options.Add((int)Enums.RepOptions.TemplateFilePath);
                    repOpt.strTemplateFilePath = "eReturn Template File Path";
                    repOpt.TemplateFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Templates");
                }
                
                options.Add((int)Enums.RepOptions.FilePath1);
                repOpt.strFilePath1 = "eReturn File Path";
                
                string tempExportPath;
                // GetAppPathForExport returns the export folder and reports a message through its
                // out parameter. A non-empty message is shown as a warning but does not stop the
                // launch. When no folder comes back, the application base directory is used, so
                // the field never starts empty.
                repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                
                if (!string.IsNullOrEmpty(tempExportPath))
                {
                    PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                }
                
                if (string.IsNullOrEmpty(repOpt.FilePath1))
                {
                    repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                }
                
                // Launch GSTR-3B report
                repOpt.DoNotLoadSavedRepopt = false;
                var repOptionsVM = new RepOptionsViewModel();
                // showFormScrRep hands the option IDs, the DTO and the report ID to the view
                // model. The processing callback later reads repOptionsVM.RepOpt, so whatever the
                // user edits on the page reaches ProcessGSTR3BEReturnAfterOptions through the view
                // model.
                repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
                repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation
                
                frmRepOptionsPage page = null;
                // The page passes true when the user confirms and false for Modify. Modify queues
                // a fresh LaunchGSTR3BEReturn at Background priority, so the callback returns
                // first. The new format dialog then starts from a new DTO, not from the edited
                // one.
                page = new frmRepOptionsPage(repOptionsVM, (result) =>
                {
                    if (result)
                    {
                        ProcessGSTR3BEReturnAfterOptions(repOptionsVM);
                    }
                    else
                    {
                        // Modify button pressed - navigate back to options page
                        Application.Current.Dispatcher.InvokeAsync(() => LaunchGSTR3BEReturn(), DispatcherPriority.Background);
                    }
                });
                
                // Navigation is the launcher's last step. This method returns at once, and all
                // later work happens inside the callback above.
                NavigationService.Instance.NavigateTo(page);
            }
            catch (Exception ex)
            {
                // This catches failures before navigation only. Errors during generation are
                // caught on the worker thread in ProcessGSTR3BEReturnAfterOptions.
                PopupService.Instance.ShowError("Error", $"Error launching GSTR-3B eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Runs on the UI thread when the options page is confirmed. It checks the ITC date rule
        /// and the export folder, packs the 5.1 amounts, then moves generation to a worker thread.
        /// Every exit invokes OnProcessingComplete once: both validation failures, the worker's
        /// result handler and the worker's exception handler.
        /// </summary>
        private static void ProcessGSTR3BEReturnAfterOptions(RepOptionsViewModel repOptionsVM)
        {
            // The DTO is taken from the view model, so the values are the ones the user left on
            // the page.
            var repOpt = repOptionsVM.RepOpt;
            
            // Validate monthly mode ITC tagging requirement
            if (repOpt.Bool5 && CompSettings.ReturnFillingMode == 0)
            {
                // This rule applies only when ITC tagging was ticked and the filing mode is a free
                // date range. Only the days are compared: StartDate must be day 1, and EndDate
                // must be the last day of its own month. For a 30-day end month, EndDate.Day must
                // be 30, and a start on day 2 fails. A range from day 1 of one month to the last
                // day of a later month also passes.
                int lastDayOfMonth = DateTime.DaysInMonth(repOpt.EndDate.Year, repOpt.EndDate.Month);
                if (repOpt.StartDate.Day != 1 || repOpt.EndDate.Day != lastDayOfMonth)
                {
                    PopupService.Instance.FieldInvalidMsg(
                        "If you specified 'Y' in 'Pick Relevant ITC from Monthly ITC Tagging' then Starting and Ending Date should be first and last date of a month respectively.",
                        "Invalid Date !");
                    repOptionsVM.OnProcessingComplete?.Invoke();
                    return;
                }
            }
            
            // Validate file path
            if (!ValidateExportFilePath(repOpt.FilePath1, "GSTR-3B eReturn"))
            {
                // A missing or non-directory export path ends processing here, before the busy
                // overlay or any thread exists.
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            // Build list of general amounts if needed
            if (repOpt.Bool8)
            {
                // The list order is Integrated, Central, State/UT and Cess, matching the labels
                // that the launcher gave to Amt1, Amt2, Rate and DoubleWoZero. The doubles are
                // boxed as objects. When Bool8 is false, GeneralListCol keeps its initialised
                // value.
                repOpt.GeneralListCol = new List<object> { repOpt.Amt1, repOpt.Amt2, repOpt.Rate, repOpt.DoubleWoZero };
            }
            
            // Show busy overlay and process
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            // The lambda captures repOpt and repOptionsVM. Popups need the UI thread, so each one
            // is sent through Dispatcher.Invoke, which also blocks the worker until the UI code
            // has finished.
            var workerThread = new Thread(() =>
            {
                try
                {
                    // Convert repOpt to XML
                    bool bool8OldValue = false;
                    // For RepID 4048 or 4049, Bool8 is cleared just for serialisation and set back
                    // afterwards. The XML therefore carries false while the in-memory DTO keeps
                    // the user's tick, and the amounts still travel in GeneralListCol. Other
                    // report IDs serialise Bool8 unchanged.
                    if (repOpt.Bool8)
                    {
                        if (repOpt.RepID == 4048 || repOpt.RepID == 4049)
                        {
                            repOpt.Bool8 = false;
                            bool8OldValue = true;
                        }
                    }
                    // ConvertRepOptionsDtoToXml serialises the whole DTO. Any field set on repOpt
                    // at this moment is sent, which is why Bool8 is toggled around this call and
                    // nowhere else.
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    if (bool8OldValue)
                    {
                        repOpt.Bool8 = true;
                    }
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    // The call is bound at run time through dynamic, so a missing or mismatched
                    // method throws here and lands in the catch below. outputPath, errorMsg and
                    // gstReturnErrorFound come back through ref; isDirectPrint is passed as false.
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName,
                        repOpt.CsrName,
                        xml,
                        ref outputPath,
                        ref errorMsg,
                        ref gstReturnErrorFound,
                        isDirectPrint);
                    
                    // Invoke is synchronous, so the worker thread ends only after the user has
                    // dismissed the popups shown in this block.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        // outputPath is either a message or a file path. It counts as success when
                        // it contains "successfully" in any case, or when it names an existing
                        // file. Otherwise errorMsg is preferred, and outputPath's own text is
                        // shown as a last resort. For example, an empty outputPath with errorMsg
                        // set gives only the errorMsg warning; when both are empty, nothing is
                        // shown.
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                // The success text may embed a path. TryExtractFilePathFromMessage
                                // pulls it out, and the open-folder question is asked only when
                                // that file exists.
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        // explorer.exe with /select opens the containing folder
                                        // with the file highlighted. The path is quoted so that
                                        // spaces survive as one argument.
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GSTR-3B eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GSTR-3B eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GSTR-3B eReturn", errorMsg);
                        }
                        
                        // This line is reached for success, warning and silent outcomes alike, so
                        // OnProcessingComplete fires however generation ended.
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions from the XML conversion or from the late-bound call arrive here
                    // on the worker thread. The UI work is sent through the dispatcher in the same
                    // way as on success.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GSTR-3B eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            // The apartment state must be set before Start, because it cannot be changed once the
            // thread is running. IsBackground lets the process exit without waiting for this
            // thread.
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        #endregion

        #region GSTR-6 eReturn

        /// <summary>
        /// Launch GSTR-6 eReturn with single format option
        /// </summary>
        public static void LaunchGSTR6EReturn()
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("GSTR-6 eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }
            
            try
            {
                RepOptionsDTO repOpt;
                int btnType;
                List<int> options;
                bool canProceedWith;
                
                // As in the GSTR-3B launcher, each pass starts from a fresh DTO. The loop repeats
                // only after the JSON branch refuses; a Plain Excel refusal returns.
                do
                {
                    repOpt = new RepOptionsDTO();
                    CommonFnc.initRepOptFields(repOpt);
                    
                    repOpt.ProjectName = "BMBS1";
                    repOpt.CsrName = "CSR_GST_R6"; 
                    repOpt.RepID = 3770;
                    repOpt.RepTitle = "GSTR-6 eReturn";
                    repOpt.Caption = repOpt.RepTitle;
                    // These display flags are fixed for this report before the dialog opens: small
                    // font and the e-return message are on, while the list view, sorting and
                    // screen-only use are off.
                    repOpt.SmallFont = true;
                    repOpt.ShowGSTeReturnMsg = true;
                    repOpt.ShowOnLV = false;
                    repOpt.lvwAllowSorting = false;
                    repOpt.UsedForScrRepOnly = false;                   
                    
                    // Show format selection dialog
                    btnType = ShowFormatSelectionDialog(repOpt.Caption);
                    if (btnType == 0) return; // Cancel
                    
                    // Configure report options
                    options = new List<int>();
                    options.Add((int)Enums.RepOptions.UseStringDates);
                    
                    options.Add((int)Enums.RepOptions.StartDate);
                    options.Add((int)Enums.RepOptions.EndDate);
                    // The period defaults to the month of the last voucher, from day 1 of that
                    // month up to the voucher date. If the last voucher is on day 17, StartDate is
                    // day 1 and EndDate is day 17 of the same month. The filing-mode setting plays
                    // no part; the start and end pickers are always added.
                    DateTime dt = CommonFnc.getLastVchDate();
                    repOpt.StartDate = new DateTime(dt.Year, dt.Month, 1);
                    repOpt.EndDate = dt;
                    
                    options.Add((int)Enums.RepOptions.VchPurcBillDateChs);
                    repOpt.VchPurcBillDateChs = "V";
                    
                    options.Add((int)Enums.RepOptions.SpecialCharacter);
                    repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";
                    
                    repOpt.UnloadScreenAfterPrinting = true;
                    repOpt.UseEReturn = true;
                    repOpt.ShowGSTeReturnMsg = true;
                    
                    canProceedWith = true;
                    string errorMsg = "";
                    // In this launcher Int2 travels with Int1: JSON is (3, 1), the Govt. template
                    // is (1, 2) and Plain Excel is (2, 1). The template-path option below keys on
                    // Int2 == 2, not on Int1 as in GSTR-3B.
                    if (btnType == 1) // JSON
                    {
                        if (IsBasicOrDemo(out errorMsg))
                        {
                            PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            canProceedWith = false;
                        }
                        else
                        {
                            repOpt.Int1 = 3;
                            repOpt.Int2 = 1;
                        }
                    }
                    else if (btnType == 2 && GlobalVars.DEBUG_MODE)
                    {
                        // As per Govt Template
                        repOpt.Int1 = 1;
                        repOpt.Int2 = 2;
                    }
                    else if (btnType == 2 && !GlobalVars.DEBUG_MODE || btnType == 3) // Plain Excel
                    {
                        if (!CheckIfAppDetailsValid(out errorMsg))
                        {
                            canProceedWith = false;
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            }
                            return;
                        }
                        else
                        {
                            repOpt.Int1 = 2;
                            repOpt.Int2 = 1;
                        }
                    } 
                    
                } while (!canProceedWith);
                
                // Int2 2 comes only from the debug template button of the accepted pass, so the
                // template-path option appears only then.
                if (repOpt.Int2 == 2) // Govt Template - need template path
                {
                    options.Add((int)Enums.RepOptions.TemplateFilePath);
                    repOpt.strTemplateFilePath = "eReturn Template File Path";
                    repOpt.TemplateFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Templates");
                }
                
                options.Add((int)Enums.RepOptions.FilePath1);
                repOpt.strFilePath1 = "eReturn File Path";
                
                string tempExportPath;
                repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                
                if (!string.IsNullOrEmpty(tempExportPath))
                {
                    PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                }
                
                if (string.IsNullOrEmpty(repOpt.FilePath1))
                {
                    repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                }
                
                // CustomAction is switched on with type 120 before showFormScrRep sees the DTO.
                // The page callback then goes straight to ProcessGSTR6EReturn.
                repOpt.CustomAction = true;
                repOpt.CustomActionType = 120;
                repOpt.DoNotLoadSavedRepopt = false;
                var repOptionsVM = new RepOptionsViewModel();
                repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
                repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation
                
                frmRepOptionsPage page = null;
                // On confirm, processing runs with the view model; Modify queues a fresh
                // LaunchGSTR6EReturn at Background priority.
                page = new frmRepOptionsPage(repOptionsVM, (result) =>
                {
                    if (result)
                    {
                        ProcessGSTR6EReturn(repOptionsVM);
                    }
                    else
                    {
                        // Modify button pressed - navigate back to options page
                        Application.Current.Dispatcher.InvokeAsync(() => LaunchGSTR6EReturn(), DispatcherPriority.Background);
                    }
                });
                
                NavigationService.Instance.NavigateTo(page);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching GSTR-6 eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Uses the same worker pattern as ProcessGSTR3BEReturnAfterOptions, without the ITC date
        /// rule or the Bool8 handling. It checks the export folder, serialises, calls the generator
        /// on an STA background thread and reports back on the UI thread, invoking
        /// OnProcessingComplete on each exit.
        /// </summary>
        private static void ProcessGSTR6EReturn(RepOptionsViewModel repOptionsVM)
        {
            var repOpt = repOptionsVM.RepOpt;
            
            // Validate file path
            if (!ValidateExportFilePath(repOpt.FilePath1, "GSTR-6 eReturn"))
            {
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            // Show busy overlay and process
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            // The worker owns all generation time; the UI thread returns as soon as Start is
            // called, with the busy overlay still up.
            var workerThread = new Thread(() =>
            {
                try
                {
                    // Convert repOpt to XML
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    // Only the report names, the XML and the isDirectPrint flag go in. Every
                    // result comes back through the three ref variables.
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName,
                        repOpt.CsrName,
                        xml,
                        ref outputPath,
                        ref errorMsg,
                        ref gstReturnErrorFound,
                        isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            // The same success test as the other flows: the word "successfully" in
                            // the text, or an existing file at outputPath.
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GSTR-6 eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GSTR-6 eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GSTR-6 eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GSTR-6 eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            // STA is set before Start, and the thread is background, so it does not hold the
            // process open at shutdown.
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        #endregion

        #region GST Refund S04 eReturn

        /// <summary>
        /// Launch GST Refund S04 eReturn
        /// Statement-3A: On account of supplies received on which compensation cess is levied by one Registered person of goods or services from another Registered person without payment or refund of compensation cess
        /// </summary>
        public static void LaunchRefundS04EReturn()
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("GST Refund S04 eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }
            
            try
            {
                RepOptionsDTO repOpt;
                int btnType;
                List<int> options;
                bool canProceedWith;
                
                // Each pass rebuilds the DTO. Only a refused JSON choice repeats the format
                // dialog; a refused Plain Excel choice returns.
                do
                {
                    repOpt = new RepOptionsDTO();
                    CommonFnc.initRepOptFields(repOpt);
                    
                    repOpt.ProjectName = "BMBS1";
                    repOpt.CsrName = "CSR_GSTRefund_S04";
                    // The error report built in ShowRefundS04ErrorReport reuses this CsrName with
                    // its own RepID, so both must change together.
                    repOpt.RepID = 3990;
                    repOpt.Caption = "GST Refund S04 eReturn";
                    repOpt.RepTitle = repOpt.Caption;
                    repOpt.ShowGSTeReturnMsg = true;
                    
                    // Show format selection dialog
                    btnType = ShowFormatSelectionDialog(repOpt.Caption);
                    if (btnType == 0) return; // Cancel
                    
                    // Configure report options
                    options = new List<int>();
                    options.Add((int)Enums.RepOptions.UseStringDates);
                    
                    options.Add((int)Enums.RepOptions.StartDate);
                    options.Add((int)Enums.RepOptions.EndDate);
                    // As in GSTR-6, the range runs from day 1 of the last voucher's month to the
                    // last voucher date.
                    DateTime dt = CommonFnc.getLastVchDate();
                    repOpt.StartDate = new DateTime(dt.Year, dt.Month, 1);
                    repOpt.EndDate = dt;
                    
                    options.Add((int)Enums.RepOptions.SpecialCharacter);
                    repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";
                    
                    repOpt.UnloadScreenAfterPrinting = true;
                    repOpt.UseEReturn = true;
                    
                    canProceedWith = true;
                    string errorMsg = "";
                    if (btnType == 1) // JSON
                    {
                        if (IsBasicOrDemo(out errorMsg))
                        {
                            PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            canProceedWith = false;
                        }
                        else
                        {
                            repOpt.Int1 = 3;
                        }
                    }
                    else if (btnType == 2 && GlobalVars.DEBUG_MODE)
                    {
                        // As per Govt Template
                        repOpt.Int1 = 1;
                    }
                    else if (btnType == 2 && !GlobalVars.DEBUG_MODE || btnType == 3) // Plain Excel
                    {
                        if (!CheckIfAppDetailsValid(out errorMsg))
                        {
                            canProceedWith = false;
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            }
                            return;
                        }
                        else
                        {
                            repOpt.Int1 = 2;
                        }
                    }
                    
                } while (!canProceedWith);
                
                // The option list ends with the export folder. This launcher adds no template-path
                // option for any format.
                options.Add((int)Enums.RepOptions.FilePath1);
                repOpt.strFilePath1 = "eReturn File Path";
                
                string tempExportPath;
                repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                
                if (!string.IsNullOrEmpty(tempExportPath))
                {
                    PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                }
                
                if (string.IsNullOrEmpty(repOpt.FilePath1))
                {
                    repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                }
                
                // Launch GST Refund S04 report with options page
                repOpt.DoNotLoadSavedRepopt = false;
                // The DTO and the option list go to ShowRefundS04Report, which builds the page.
                // The processing path then adds a check-errors prompt before generating.
                ShowRefundS04Report(repOpt, options);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching GST Refund S04 eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Builds the options page for S04. On confirm, the view model's CustomActionNew runs
        /// first, and the format prompt follows only when it returns true. Modify queues a new
        /// LaunchRefundS04EReturn at Background priority.
        /// </summary>
        private static void ShowRefundS04Report(RepOptionsDTO repOpt, List<int> options)
        {
            var repOptionsVM = new RepOptionsViewModel();
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            repOptionsVM.ExternalDataLoading = true;
            frmRepOptionsPage page = null;
            page = new frmRepOptionsPage(repOptionsVM, (result) =>
            {
                if (!result) // Modified pressed - navigate back
                {
                    Application.Current.Dispatcher.InvokeAsync(() => LaunchRefundS04EReturn(), DispatcherPriority.Background);
                    return;
                }
                
                // When the custom action reports false, nothing is generated and the options page
                // is left open for another try.
                if (!repOptionsVM.CustomActionNew())
                {
                    repOptionsVM.OnProcessingComplete?.Invoke();
                    return;
                }
                
                // repOpt here is the launcher's DTO captured by the lambda; it is read instead of
                // repOptionsVM.RepOpt.
                HandleRefundS04CustomAction(repOpt, repOptionsVM);
            });
            
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Asks whether to check errors or generate, naming the format from Int1: 1 gives "Govt.
        /// Template", 2 gives "Plain Excel", and any other value gives "JSON". The result is read
        /// as 0 for cancel, 1 for Check Errors and anything else for Proceed. Check Errors opens
        /// the error grid, whose back navigation calls this method again, so the user can go back
        /// and forth until choosing Proceed or Cancel.
        /// </summary>
        private static void HandleRefundS04CustomAction(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            // Determine the format type based on Int1
            string formatType;
            if (repOpt.Int1 == 1)
            {
                formatType = "Govt. Template";
            }
            else if (repOpt.Int1 == 2)
            {
                formatType = "Plain Excel";
            }
            else
            {
                formatType = "JSON";
            }
            
            // Show confirmation with error report option
            var options = new List<string>
            { 
                "Check Errors",
                $"Proceed with {formatType}"
            };
            
            // The first argument, 3889, is also the RepID of the error report built in
            // ShowRefundS04ErrorReport.
            int result = PopupService.Instance.showOptionsGST(
                3889, 
                $"Do you want to proceed with {formatType} creation or check possible errors ?", 
                options, 
                $"{formatType} Creation !");
            
            if (result == 0) // Cancel
            {
                // Cancel ends processing on the options page. Check Errors does not end it; that
                // happens only later, through Proceed or Cancel.
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            else if (result == 1) // Check Errors
            {
                ShowRefundS04ErrorReport(repOpt, repOptionsVM);
            }
            else // Proceed
            {
                ProcessRefundS04EReturn(repOpt, repOptionsVM);
            }
        }

        /// <summary>
        /// Builds a separate screen-only DTO for the error grid: the same CsrName as the return,
        /// RepID 3889, e-return output off, sorting and list view on, Int1 1 and Bool1 true. Only
        /// the period, the special characters and the voucher-series fields are copied from the
        /// return DTO, so the other choices made on the options page do not reach the grid.
        /// </summary>
        private static void ShowRefundS04ErrorReport(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            var errRepOpt = new RepOptionsDTO();
            CommonFnc.initRepOptFields(errRepOpt);
            
            errRepOpt.ProjectName = "BMBS1";
            errRepOpt.CsrName = "CSR_GSTRefund_S04";
            errRepOpt.RepID = 3889;
            errRepOpt.Caption = repOpt.Caption;
            errRepOpt.RepTitle = repOpt.RepTitle;
            errRepOpt.UseEReturn = false;
            errRepOpt.UnloadScreenAfterPrinting = false;
            errRepOpt.Bool1 = true;
            errRepOpt.lvwAllowSorting = true;
            errRepOpt.ShowOnLV = true;
            errRepOpt.UsedForScrRepOnly = true;
            errRepOpt.UsedForSyteRia = true;
            errRepOpt.Int1 = 1;
            errRepOpt.StartDate = repOpt.StartDate;
            errRepOpt.EndDate = repOpt.EndDate;
            errRepOpt.SpecialCharacter = repOpt.SpecialCharacter;
            errRepOpt.tmpVchSeriesGrpCode = repOpt.tmpVchSeriesGrpCode;
            errRepOpt.VchSeriesGrpName = repOpt.VchSeriesGrpName;
            
            var errOptionsVM = new RepOptionsViewModel();
            // The option list is empty because the grid needs only the prepared DTO, not any
            // option controls.
            errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
            
            var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
            {
                RepOptionsVM = errOptionsVM,
                OnBackNavigation = () => {
                    // BeginInvoke queues the prompt instead of calling it inside the
                    // back-navigation handler. The handler therefore returns before the dialog
                    // opens.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => HandleRefundS04CustomAction(repOpt, repOptionsVM)));
                }
            };
            
            var errPage = new ReportGridView(errReportVM);
            NavigationService.Instance.NavigateTo(errPage);
            // Loading starts only after the grid page has been navigated to.
            errReportVM.LoadDataAsync(errOptionsVM);
        }

        /// <summary>
        /// The last step of the S04 flow, reached only through Proceed. It checks the export
        /// folder, then generates on an STA worker thread, and OnProcessingComplete is invoked on
        /// every exit.
        /// </summary>
        private static void ProcessRefundS04EReturn(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            if (!ValidateExportFilePath(repOpt.FilePath1, "GST Refund S04 eReturn"))
            {
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    // Convert repOpt to XML
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName,
                        repOpt.CsrName,
                        xml,
                        ref outputPath,
                        ref errorMsg,
                        ref gstReturnErrorFound,
                        isDirectPrint);
                    
                    // The outcome handling matches the other single-pass flows: a success popup
                    // with an optional open-folder question, otherwise a warning from errorMsg or
                    // outputPath.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GST Refund S04 eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GST Refund S04 eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GST Refund S04 eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GST Refund S04 eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            // SetApartmentState must come before Start, as with every worker in this class.
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Start();
        }

        #endregion

        #region Common Helper Methods

        /// <summary>
        /// Show format selection dialog with JSON, Govt Template, and Plain Excel options
        /// In release mode, Govt. Template is not available
        /// </summary>
        private static int ShowFormatSelectionDialog(string caption)
        {
            // Button numbers follow list order. Debug builds offer three formats and release
            // builds two, which is why callers read button 2 differently depending on DEBUG_MODE.
            var options = new List<string>();
            if (GlobalVars.DEBUG_MODE)
            {
                options.Add("JSON");
                options.Add("As per Govt. Template");
                options.Add("Plain Excel");
            }
            else
            {
                options.Add("JSON");
                options.Add("Plain Excel");
            }
            // The first argument is fixed at 4049 for every caller of this helper: the GSTR-3B,
            // GSTR-6 and S04 launchers.
            return PopupService.Instance.showOptionsGST(4049, "Report to be generated for", options, caption);
        }
        
        /// <summary>
        /// Set default dates based on report date mode
        /// </summary>
        private static void SetDefaultDates(RepOptionsDTO repOpt)
        {
            // The starting period comes from the last voucher date, not from the clock.
            DateTime curDate = CommonFnc.getLastVchDate();
            if (repOpt.ReportDateMode == 1) // Month mode
            {
                int monthNo = curDate.Month;
                // In month mode, the voucher's calendar month is turned into a financial-year
                // month number against CompSettings.BegDate. Both dates are then taken from that
                // month number.
                repOpt.FinMonthNo = CommonFnc.Actual2FinMonth(monthNo, CompSettings.BegDate);
                repOpt.StartDate = CommonFnc.GetMonthStartDate(repOpt.FinMonthNo);
                repOpt.EndDate = CommonFnc.GetMonthLastDate(repOpt.FinMonthNo);
            }
            else if (repOpt.ReportDateMode == 2) // Quarter mode
            {
                // Quarter mode opens on quarter 1 of the year starting at BegDate, whatever the
                // last voucher date is.
                repOpt.QuarterNo = 1;
                DateTime quartStartDate, quartEndDate;
                CommonFnc.GetQuarterStartDateEndDate(repOpt.QuarterNo, CompSettings.BegDate, out quartStartDate, out quartEndDate);
                repOpt.StartDate = quartStartDate;
                repOpt.EndDate = quartEndDate;
            }
            else
            {
                // Date range - current month
                repOpt.StartDate = new DateTime(curDate.Year, curDate.Month, 1);
                // Range mode, like any mode other than 1 or 2, runs from day 1 of the last
                // voucher's month through the voucher date itself. For example, a voucher on day
                // 17 gives days 1 to 17.
                repOpt.EndDate = curDate;
            }
        }
        
        private static bool IsBasicOrDemo(out string errorMsg)
        {
            errorMsg = "";
            return false;
        }
        
        /// <summary>
        /// Check if GST app details are valid
        /// </summary>
        private static bool CheckIfAppDetailsValid(out string errorMsg)
        {
            errorMsg = "";
            return true;
        }
        
        /// <summary>
        /// Validate export file path - check if directory exists
        /// </summary>
        private static bool ValidateExportFilePath(string filePath, string reportName)
        {
            // Null, empty or whitespace-only values fail with a prompt to give a path.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                PopupService.Instance.ShowWarning(reportName, 
                    "Please specify a valid eReturn File Path.");
                return false;
            }
            
            // The value must be an existing directory. A path that names a file, or a folder not
            // yet created, fails here, and nothing is created. The caller decides what happens
            // next when this returns false.
            if (!Directory.Exists(filePath))
            {
                PopupService.Instance.ShowWarning(reportName, 
                    $"eReturn File Path does not exist:\n{filePath}");
                return false;
            }
            
            return true;
        }
        
        #endregion

        #region IFF eReturn

        /// <summary>
        /// Launch IFF (Invoice Furnishing Facility) eReturn
        /// </summary>
        public static void LaunchIFFEReturn(DateTime? startDate = null, DateTime? endDate = null)
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("IFF eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }
            
            try
            {
                // IFF runs a single pass with no retry loop. The DTO is built once, and a
                // cancelled dialog simply returns.
                var repOpt = new RepOptionsDTO();
                CommonFnc.initRepOptFields(repOpt);
                
                repOpt.ProjectName = "BMBS1";
                // IFF uses the same CsrName as GSTR-1. RepID 4033, set below, tells the two apart,
                // both in the section list and in UploadGSTR1Data.
                repOpt.CsrName = "CSR_GST_R1_wefAug2020";
                
                // The caller's dates are used only when both are given, and then SetDefaultDates
                // below is skipped. The month and quarter pickers open on the caller's period.
                if (startDate.HasValue && endDate.HasValue)
                {
                    repOpt.StartDate = startDate.Value;
                    repOpt.EndDate = endDate.Value;
                    repOpt.FinMonthNo = CommonFnc.Actual2FinMonth(startDate.Value.Month, CompSettings.BegDate);
                    // QuarterNo maps the financial month to its quarter: months 1 to 3 give 1, 4
                    // to 6 give 2, and so on. For FinMonthNo 5, integer division gives (5 - 1) / 3
                    // = 1, plus 1 gives quarter 2.
                    repOpt.QuarterNo = (repOpt.FinMonthNo - 1) / 3 + 1;
                }
                
                repOpt.Caption = "IFF (Invoice Furnishing Facility) eReturn";
                repOpt.RepTitle = "IFF (Invoice Furnishing Facility) eReturn";
                
                var options = new List<int>();
                
                repOpt.RepID = 4033;
                
                // Show format selection for IFF
                int btnType = ShowIFFFormatSelectionDialog(repOpt.Caption);
                // The buttons are the same in debug and release: 1 Direct Upload, 2 JSON, 3 CSV
                // File. Int2 carries the format as 5, 4 or 3, and Int3 is 1 for each. Int2 later
                // decides whether a file path is offered and which processing branch runs.
                if (btnType == 0) return; // Cancel
                
                // Configure based on selection
                if (btnType == 1) // Direct Upload
                {
                    repOpt.Int2 = 5;
                    repOpt.Int3 = 1;
                }
                else if (btnType == 2) // JSON
                {
                    repOpt.Int2 = 4;
                    repOpt.Int3 = 1;
                }
                else if (btnType == 3) // CSV File
                {
                    repOpt.Int2 = 3;
                    repOpt.Int3 = 1;
                }
                
                options.Add((int)Enums.RepOptions.UseStringDates);
                
                // IFF has only two period controls: a free range when the filing mode is 0, and
                // the month picker for every other mode, including 2.
                if (CompSettings.ReturnFillingMode == 0)
                {
                    repOpt.ReportDateMode = 0;
                    options.Add((int)Enums.RepOptions.StartDate);
                    options.Add((int)Enums.RepOptions.EndDate);
                }
                else
                {
                    repOpt.ReportDateMode = 1;
                    options.Add((int)Enums.RepOptions.MonthAndFYear);
                    repOpt.strStartMonthName = "For the Month";
                }
                
                // Defaults are filled only when the caller did not pass both dates. With caller
                // dates, the values set at the top are kept.
                if (!startDate.HasValue || !endDate.HasValue)
                    SetDefaultDates(repOpt);
                
                // SpecialChrAndForce is added without a field assignment here. The
                // special-character string itself is set with the SpecialCharacter option below.
                options.Add((int)Enums.RepOptions.SpecialChrAndForce);
                
                options.Add((int)Enums.RepOptions.Bool6);
                repOpt.strBool6 = "Treat  'Taxable Amt & Tax Amt.' as Invoice Value ?";
                
                options.Add((int)Enums.RepOptions.SeparateTaxableZero);
                repOpt.SeparateTaxableZero = false;

                // The option ID Bool6UseShipStateasPOS is paired with the Bool9 label and value,
                // not with Bool6.
                options.Add((int)Enums.RepOptions.Bool6UseShipStateasPOS);
                repOpt.strBool9 = "Pick 'Place of Supply' from Shipping detail ?";
                repOpt.Bool9 = false;

                options.Add((int)Enums.RepOptions.SpecialCharacter);
                repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";
                
                repOpt.ShowGSTeReturnMsg = true;
                repOpt.UnloadScreenAfterPrinting = true;
                repOpt.UseEReturn = true;
                
                // The section list is fetched for report 4033, and the selection starts at the
                // all-sections entry. GSTReturnCategory is later copied into the IFF error grid's
                // DTO.
                repOpt.GSTCategoryCol = GSTFunc.getGSTR1SectionList(4033);
                repOpt.strGSTReturnCategory = "Section";
                repOpt.GSTReturnCategory = "<<--All-->>";
                    
                options.Add((int)Enums.RepOptions.GSTReturnCategory);

                // Only add FilePath1 option when not using Direct Upload (Int2 != 5)
                // Direct Upload doesn't need file path - it uploads directly to GST portal
                if (repOpt.Int2 != 5)
                {
                    options.Add((int)Enums.RepOptions.FilePath1);
                    repOpt.strFilePath1 = "eReturn File Path";
                    
                    string tempExportPath;
                    // Direct Upload skips this block, so FilePath1 keeps its initialised value.
                    // ProcessIFFEReturn does not check the folder on that branch.
                    repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                    
                    if (!string.IsNullOrEmpty(tempExportPath))
                    {
                        PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                    }
                    
                    if (string.IsNullOrEmpty(repOpt.FilePath1))
                    {
                        repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                    }
                }

                ShowIFFReport(repOpt, options);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching IFF eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Builds the IFF options page. Modify queues LaunchIFFEReturn with no arguments, so a
        /// caller's dates are not carried into the relaunch and defaults apply. On confirm,
        /// CustomActionNew must return true before processing starts; false ends processing at
        /// once.
        /// </summary>
        private static void ShowIFFReport(RepOptionsDTO repOpt, List<int> options)
        {
            repOpt.DoNotLoadSavedRepopt = false;
            
            var repOptionsVM = new RepOptionsViewModel();
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation
            
            frmRepOptionsPage page = null;
            page = new frmRepOptionsPage(repOptionsVM, (result) =>
            {
                if (!result) // Modified pressed - navigate back
                {
                    Application.Current.Dispatcher.InvokeAsync(() => LaunchIFFEReturn(), DispatcherPriority.Background);
                    return;
                }
                
                if (!repOptionsVM.CustomActionNew())
                {
                    repOptionsVM.OnProcessingComplete?.Invoke();
                    return;
                }
                
                // repOpt is the launcher's DTO captured by this lambda.
                ProcessIFFEReturn(repOpt, repOptionsVM);
            });
            
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Process IFF e-Return
        /// </summary>
        private static void ProcessIFFEReturn(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            // For Direct Upload (int2 == 5), need to generate JSON first then upload
            if (repOpt.Int2 == 5)
            {
                // Direct Upload branch: there is no export-folder check, since FilePath1 was not
                // offered. The generator's output file goes to StartDirectUpload or, when errors
                // are found, to an error grid whose Proceed button regenerates and uploads.
                PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
                
                var workerThread = new Thread(() =>
                {
                    try
                    {
                        string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                        
                        string outputPath = "";
                        string errorMsg = "";
                        bool gstReturnErrorFound = false;
                        bool isDirectPrint = false;
                        
                        dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                        
                        bizMgr.ProcessGSTeReturn4SyteRia(
                            repOpt.ProjectName, repOpt.CsrName, xml, 
                            ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                        
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            PopupService.Instance.HideBusyOverlay();
                            
                            // gstReturnErrorFound is checked before the output path. A generated
                            // file is therefore not uploaded when errors were reported; the user
                            // sees the error list first.
                            if (gstReturnErrorFound)
                            {
                                // Show error report
                                var errRepOpt = new RepOptionsDTO();
                                // The error DTO targets RepID 4091 with the shared error-list
                                // CsrName. It copies the period, section, sub-report, Bool3,
                                // Bool4, Bool6, Bool8, Bool9, Bool12, Int2, Int3 and the
                                // voucher-series fields, so the grid lists errors for the same
                                // choices.
                                CommonFnc.initRepOptFields(errRepOpt);
                                errRepOpt.ProjectName = "BMBS1";
                                errRepOpt.RepID = 4091;
                                errRepOpt.CsrName = "CSR_GST_ShowErrList";
                                errRepOpt.UseEReturn = false;
                                errRepOpt.UsedForSyteRia = true;
                                errRepOpt.RepTitle = "IFF Error List";
                                errRepOpt.Caption = "IFF Error List";
                                errRepOpt.ShowOnLV = true;
                                errRepOpt.UsedForScrRepOnly = true;
                                errRepOpt.lvwAllowSorting = true;
                                errRepOpt.SmallFont = true;
                                errRepOpt.DirectPrintFromGrid = true;
                                
                                errRepOpt.GSTReturnCategory = repOpt.GSTReturnCategory;
                                errRepOpt.RepSubID = repOpt.RepSubID;
                                errRepOpt.RepSubTitle = repOpt.RepSubTitle;
                                errRepOpt.StartDate = repOpt.StartDate;
                                errRepOpt.EndDate = repOpt.EndDate;
                                errRepOpt.Bool3 = repOpt.Bool3;
                                errRepOpt.Bool4 = repOpt.Bool4;
                                errRepOpt.Bool6 = repOpt.Bool6;
                                errRepOpt.Bool8 = repOpt.Bool8;
                                errRepOpt.Bool9 = repOpt.Bool9;
                                errRepOpt.Bool12 = repOpt.Bool12;
                                errRepOpt.Int2 = repOpt.Int2;
                                errRepOpt.Int3 = repOpt.Int3;
                                errRepOpt.tmpVchSeriesGrpCode = repOpt.tmpVchSeriesGrpCode;
                                errRepOpt.VchSeriesGrpName = repOpt.VchSeriesGrpName;
                                
                                var errOptionsVM = new RepOptionsViewModel();
                                errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
                                
                                // ProceedButtonText follows Int2, so on this branch the button
                                // reads "Proceed with Direct Upload".
                                var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
                                {
                                    RepOptionsVM = errOptionsVM,
                                    ShowProceedButton = true,
                                    ProceedButtonText = GetProceedButtonText(repOpt.Int2)
                                };
                                
                                // Proceed first leaves the error grid, then regenerates with
                                // isDirectPrint true and uploads the new file. The first run's
                                // output is not reused.
                                errReportVM.ProceedCommand = new RelayCommand(_ => {
                                    NavigationService.Instance.GoBack();
                                    ProcessAndUploadDirect(repOpt, "IFF");
                                });
                                
                                // Processing on the options page is marked complete before the
                                // grid opens. The Proceed path therefore holds no view model to
                                // signal later.
                                repOptionsVM.OnProcessingComplete?.Invoke();
                                
                                var errPage = new ReportGridView(errReportVM);
                                NavigationService.Instance.NavigateTo(errPage);
                                errReportVM.LoadDataAsync(errOptionsVM);
                                return;
                            }
                            else if (!string.IsNullOrEmpty(outputPath) && File.Exists(outputPath))
                            {
                                // The upload starts only when outputPath is an existing file. A
                                // success message without a file goes to the branches below
                                // instead.
                                StartDirectUpload(repOpt, outputPath, "IFF");
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                // On this branch errorMsg is preferred over outputPath text; when
                                // both are empty, nothing is shown.
                                PopupService.Instance.ShowWarning("IFF eReturn", errorMsg);
                            }
                            else if (!string.IsNullOrEmpty(outputPath))
                            {
                                // Without a file, a non-empty outputPath is the error text.
                                PopupService.Instance.ShowWarning("IFF eReturn", outputPath);
                            }
                            
                            repOptionsVM.OnProcessingComplete?.Invoke();
                        });
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            PopupService.Instance.HideBusyOverlay();
                            PopupService.Instance.ShowError("Error", $"Error generating IFF eReturn:\n\n{ex.Message}");
                            repOptionsVM.OnProcessingComplete?.Invoke();
                        });
                    }
                });
                
                workerThread.SetApartmentState(ApartmentState.STA);
                workerThread.Start();
                // This return keeps the file-based branch below from running for Direct Upload.
                return;
            }
            
            // For JSON (int2 == 4) and other formats - validate export path
            if (!ValidateExportFilePath(repOpt.FilePath1, "IFF eReturn"))
            {
                // JSON and CSV need an existing export folder; without one, processing ends before
                // any thread is started.
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread2 = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        // Errors take priority here as well. Proceed on this branch goes to
                        // ProcessIFFWithErrors, which writes the file despite the errors instead
                        // of uploading.
                        if (gstReturnErrorFound)
                        {
                            // Show error report with Proceed button
                            var errRepOpt = new RepOptionsDTO();
                            CommonFnc.initRepOptFields(errRepOpt);
                            errRepOpt.ProjectName = "BMBS1";
                            errRepOpt.RepID = 4091;
                            errRepOpt.CsrName = "CSR_GST_ShowErrList";
                            errRepOpt.UseEReturn = false;
                            errRepOpt.UsedForSyteRia = true;
                            errRepOpt.RepTitle = "IFF Error List";
                            errRepOpt.Caption = "IFF Error List";
                            errRepOpt.ShowOnLV = true;
                            errRepOpt.UsedForScrRepOnly = true;
                            errRepOpt.lvwAllowSorting = true;
                            errRepOpt.SmallFont = true;
                            errRepOpt.DirectPrintFromGrid = true;
                            
                            errRepOpt.GSTReturnCategory = repOpt.GSTReturnCategory;
                            errRepOpt.RepSubID = repOpt.RepSubID;
                            errRepOpt.RepSubTitle = repOpt.RepSubTitle;
                            errRepOpt.StartDate = repOpt.StartDate;
                            errRepOpt.EndDate = repOpt.EndDate;
                            errRepOpt.Bool3 = repOpt.Bool3;
                            errRepOpt.Bool4 = repOpt.Bool4;
                            errRepOpt.Bool6 = repOpt.Bool6;
                            errRepOpt.Bool8 = repOpt.Bool8;
                            errRepOpt.Bool9 = repOpt.Bool9;
                            errRepOpt.Bool12 = repOpt.Bool12;
                            errRepOpt.Int2 = repOpt.Int2;
                            errRepOpt.Int3 = repOpt.Int3;
                            errRepOpt.tmpVchSeriesGrpCode = repOpt.tmpVchSeriesGrpCode;
                            errRepOpt.VchSeriesGrpName = repOpt.VchSeriesGrpName;
                            
                            var errOptionsVM = new RepOptionsViewModel();
                            errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
                            
                            var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
                            {
                                RepOptionsVM = errOptionsVM,
                                ShowProceedButton = true,
                                ProceedButtonText = GetProceedButtonText(repOpt.Int2)
                            };
                            
                            errReportVM.ProceedCommand = new RelayCommand(_ => {
                                NavigationService.Instance.GoBack();
                                ProcessIFFWithErrors(repOpt);
                            });
                            
                            repOptionsVM.OnProcessingComplete?.Invoke();
                            
                            var errPage = new ReportGridView(errReportVM);
                            NavigationService.Instance.NavigateTo(errPage);
                            errReportVM.LoadDataAsync(errOptionsVM);
                            return;
                        }
                        else if (!string.IsNullOrEmpty(outputPath))
                        {
                            // With no errors flagged, the usual success test applies:
                            // "successfully" in the text, or an existing file.
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("IFF eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("IFF eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("IFF eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating IFF eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            // This worker is started without IsBackground being set.
            workerThread2.SetApartmentState(ApartmentState.STA);
            workerThread2.Start();
        }
        
        /// <summary>
        /// Show format selection dialog for IFF with Direct Upload, JSON, CSV File options
        /// </summary>
        private static int ShowIFFFormatSelectionDialog(string caption)
        {
            // There is no DEBUG_MODE split: both builds get three buttons, passed with ID 4033 to
            // match the IFF report.
            var options = new List<string>
            {
                "Direct Upload",
                "JSON",
                "CSV File"
            };
            return PopupService.Instance.showOptionsGST(4033, "Report to be generated", options, caption);
        }

        /// <summary>
        /// Process IFF e-Return with errors - generates the file despite errors
        /// </summary>
        private static void ProcessIFFWithErrors(RepOptionsDTO repOpt)
        {
            // Reached from the error grid's Proceed after GoBack. The folder is checked again
            // before generating; a failure just returns, because this path has no view model to
            // signal.
            if (!ValidateExportFilePath(repOpt.FilePath1, "IFF eReturn"))
            {
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    // isDirectPrint is true on this rerun, where the first pass passed false. It
                    // is the only input that differs between the two calls.
                    bool isDirectPrint = true;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                // Failures are shown as errors on this path, where the first pass
                                // used warnings.
                                PopupService.Instance.ShowError("Error", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("IFF eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowError("Error", errorMsg);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", ex.Message);
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.IsBackground = true;
            workerThread.Start();
        }

        #endregion

        #region GSTR-1 eReturn

        /// <summary>
        /// Launch GSTR-1 eReturn
        /// startDate and endDate parameters used for JSON Conversion Report
        /// </summary>
        public static void LaunchGSTR1EReturn(DateTime? startDate = null, DateTime? endDate = null)
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("GSTR-1 eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }
            
            try
            {
                var repOpt = new RepOptionsDTO();
                CommonFnc.initRepOptFields(repOpt);
                
                repOpt.ProjectName = "BMBS1";
                // This is the same CsrName as IFF; RepID 4021, set inside the loop, marks GSTR-1.
                repOpt.CsrName = "CSR_GST_R1_wefAug2020";
                
                // The caller's dates are kept, and SetDefaultDates below is then skipped. The
                // month and quarter pickers open on the caller's period.
                if (startDate.HasValue && endDate.HasValue)
                {
                    repOpt.StartDate = startDate.Value;
                    repOpt.EndDate = endDate.Value;
                    repOpt.FinMonthNo = CommonFnc.Actual2FinMonth(startDate.Value.Month, CompSettings.BegDate);
                    // This uses the same month-to-quarter mapping as IFF. FinMonthNo 12 gives (12
                    // - 1) / 3 + 1 = 4.
                    repOpt.QuarterNo = (repOpt.FinMonthNo - 1) / 3 + 1;
                }
                
                // Bool8 and Bool12 are set once, outside the loop, so they survive repeated
                // passes. Both are copied into the error-list DTOs, and Bool12 becomes Bool1 of
                // the upload error report.
                repOpt.Bool8 = true;
                repOpt.Bool12 = true;

                // The caption year comes from CompSettings.CurFY, not from the clock. Below the
                // threshold year the caption keeps its applicability suffix.
                DateTime curDate = CompSettings.CurFY;
                if (curDate.Year >= 2026)
                {
                    repOpt.Caption = "GSTR-1 eReturn";
                }
                else
                {
                    repOpt.Caption = "GSTR-1 eReturn (w.e.f. May 2025)";
                }

                repOpt.RepTitle = repOpt.Caption;
                
                var options = new List<int>();
                int btnType;
                
                // Unlike the do-while launchers, this loop reuses one DTO across passes and
                // rebuilds only the option list, so fields set on an earlier pass stay until
                // overwritten. It ends with return on cancel or after showing the pre-filled
                // report, or with break once a format is accepted.
                while (true)
                {
                    options = new List<int>();
                   
                    repOpt.RepID = 4021;
                    
                    // Button numbers differ by build. Debug: 1 Direct Upload (Int2 5), 2 JSON (4),
                    // 3 CSV (3), 4 the Govt. template handled as pre-filled JSON (Int2 0, Int3 2),
                    // 5 Plain Excel (1). Release drops the template, so 4 is Plain Excel. Int3 is
                    // 1 for every format except the template.
                    btnType = ShowGSTR1FormatSelectionDialog(repOpt.Caption);
                    if (btnType == 0) return; // Cancel
                    
                    if (GlobalVars.DEBUG_MODE)
                    {
                        if (btnType == 1) // Direct Upload
                        {
                            repOpt.Int2 = 5;
                            repOpt.Int3 = 1;
                        }
                        else if (btnType == 2) // JSON
                        {
                            repOpt.Int2 = 4;
                            repOpt.Int3 = 1;
                        }
                        else if (btnType == 3) // CSV File
                        {
                            repOpt.Int2 = 3;
                            repOpt.Int3 = 1;
                        }
                        else if (btnType == 4) // Pre-filled JSON
                        {
                            repOpt.Int2 = 0;
                            repOpt.Int3 = 2;
                        }
                        else if (btnType == 5) // Plain Excel
                        {
                            repOpt.Int2 = 1;
                            repOpt.Int3 = 1;
                        }
                    }
                    else
                    {
                        if (btnType == 1) // Direct Upload
                        {
                            repOpt.Int2 = 5;
                            repOpt.Int3 = 1;
                        }
                        else if (btnType == 2) // JSON
                        {
                            repOpt.Int2 = 4;
                            repOpt.Int3 = 1;
                        }
                        else if (btnType == 3) // CSV File
                        {
                            repOpt.Int2 = 3;
                            repOpt.Int3 = 1;
                        }
                        else if (btnType == 4) // Plain Excel
                        {
                            repOpt.Int2 = 1;
                            repOpt.Int3 = 1;
                        }
                    }
                    
                    options.Add((int)Enums.RepOptions.UseStringDates);
                    
                    // Filing mode 0 gives a range, 2 a quarter and 1 a month. Any other value adds
                    // no period option, and SetDefaultDates then fills a range from the last
                    // voucher's month.
                    repOpt.ReportDateMode = CompSettings.ReturnFillingMode;
                    if (repOpt.ReportDateMode == 0)
                    {
                        options.Add((int)Enums.RepOptions.StartDate);
                        options.Add((int)Enums.RepOptions.EndDate);
                    }
                    else if (repOpt.ReportDateMode == 2)
                    {
                        options.Add((int)Enums.RepOptions.QuarterAndFYear);
                        repOpt.strStartQuarterName = "For the Quarter";
                    }
                    else if (repOpt.ReportDateMode == 1)
                    {
                        options.Add((int)Enums.RepOptions.MonthAndFYear);
                        repOpt.strStartMonthName = "For the Month";
                    }                    
                    
                    // Caller dates suppress the defaults on every pass, because startDate and
                    // endDate do not change inside the loop.
                    if (!startDate.HasValue || !endDate.HasValue)
                        SetDefaultDates(repOpt);
                    
                    options.Add((int)Enums.RepOptions.SpecialChrAndForce);
                    
                    options.Add((int)Enums.RepOptions.Bool3); // Skip HSN Summary
                    repOpt.strBool3 = "Skip HSN Summary ?";
                    repOpt.Bool3 = false;

                    options.Add((int)Enums.RepOptions.IUTUQC); // QtyUQC
                    repOpt.IUTAllowBoth = false;
                    // The IUTUQC option carries the choice of quantity shown in the HSN summary,
                    // with IUTAllowBoth off.
                    repOpt.strIUT = "Qty. in HSN Summary to be shown in";
                    
                    options.Add((int)Enums.RepOptions.Bool4); // Skip Document Summary
                    repOpt.strBool4 = "Skip Document Summary ?";
                    repOpt.Bool4 = false;

                    options.Add((int)Enums.RepOptions.Bool13); // Inc DCInDocSumm
                    repOpt.strBool13 = "Include 'Delivery Challan' in Document Summary ?";
                    repOpt.Bool13 = false;
                    
                    options.Add((int)Enums.RepOptions.SeparateTaxableZero);
                    repOpt.SeparateTaxableZero = false;

                    options.Add((int)Enums.RepOptions.Bool6);
                    repOpt.strBool6 = "Treat 'Taxable Amt & Tax Amt.' as Invoice Value ?";

                    options.Add((int)Enums.RepOptions.Bool6UseShipStateasPOS);
                    repOpt.strBool9 = "Pick 'Place of Supply' from Shipping detail ?";
                    repOpt.Bool9 = false;

                    if (GlobalVars.DEBUG_MODE)
                    {
                        // This option is added only in debug builds; in release, Bool10 keeps
                        // whatever value the DTO already holds.
                        options.Add((int)Enums.RepOptions.Bool10); // ConsiderItemTax

                        repOpt.strBool10 = "Consider Tax Rate for EXPWOP Transactions as specified in Item master ?";
                        repOpt.Bool10 = true;
                    }

                    options.Add((int)Enums.RepOptions.SpecialCharacter);
                    repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";
                    
                    if (CompSettings.ReturnFillingMode != 1)
                    {
                        // The skip-IFF choice is offered unless the filing mode is 1, and the list
                        // starts at its "none" entry. With mode 1, GeneralListCol is not set by
                        // this method.
                        var list = new List<object> { "<<-None->>", "Skip Month 1", "Skip Month 2", "Skip Both" };
                        options.Add((int)Enums.RepOptions.GeneralList);
                        repOpt.GeneralListCol = list;
                        repOpt.strGeneralList = "Skip IFF (Invoice Furnishing Facility) Invoices ? ";
                        repOpt.tmpGeneralList = "<<-None->>";
                    }
                    
                    if (CompSettings.EInvoiceReq)
                    {
                        // Skip E-Invoices is offered only when the company uses e-invoicing. Bool7
                        // gets a label here but no starting value.
                        options.Add((int)Enums.RepOptions.Bool7); // Skip E-Invoice
                        repOpt.strBool7 = "Skip E-Invoices ?";
                    }
                    
                    repOpt.ShowGSTeReturnMsg = true;

                    repOpt.GSTCategoryCol = GSTFunc.getGSTR1SectionList(4021);
                    repOpt.strGSTReturnCategory = "Section";
                    repOpt.GSTReturnCategory = "<<--All-->>";
                    
                    options.Add((int)Enums.RepOptions.GSTReturnCategory);

                    
                    // Handle Pre-filled JSON
                    if (repOpt.Int2 == 0 && repOpt.Int3 == 2)
                    {
                        // Pre-filled JSON, which is the template choice. Both the template folder
                        // and the output folder start from the application directory, not from
                        // GetAppPathForExport. If the user declines the slow-generation warning,
                        // continue restarts the loop at the format dialog. Accepting shows the
                        // page and returns, bypassing the Plain Excel check below.
                        repOpt.UnloadScreenAfterPrinting = true;
                        repOpt.UseEReturn = true;
                        
                        options.Add((int)Enums.RepOptions.TemplateFilePath);
                        repOpt.strTemplateFilePath = "eReturn Template File Path";
                        repOpt.TemplateFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Templates");
                        
                        options.Add((int)Enums.RepOptions.FilePath1);
                        repOpt.strFilePath1 = "eReturn File Path";
                        repOpt.FilePath1 = AppDomain.CurrentDomain.BaseDirectory;
                        
                        if (!PopupService.Instance.AskYesNo("Generating report as per Govt. Template is slow and will take a long time. Do you want to continue ?", "Will Take Time !"))
                        {
                            continue; // Restart loop
                        }
                        
                        ShowGSTR1Report(repOpt, options);
                        return;
                    }
                    
                    repOpt.UnloadScreenAfterPrinting = true;
                    repOpt.UseEReturn = true;
                    
                    // Only add FilePath1 option when not using Direct Upload (Int2 != 5)
                    // Direct Upload doesn't need file path - it uploads directly to GST portal
                    if (repOpt.Int2 != 5)
                    {
                        // Every format except Direct Upload offers the export folder, starting
                        // from GetAppPathForExport with the base directory as fallback. For Direct
                        // Upload, this pass does not set FilePath1.
                        options.Add((int)Enums.RepOptions.FilePath1);
                        repOpt.strFilePath1 = "eReturn File Path";
                        
                        string tempExportPath;
                        repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                        
                        if (!string.IsNullOrEmpty(tempExportPath))
                        {
                            PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                        }
                        
                        if (string.IsNullOrEmpty(repOpt.FilePath1))
                        {
                            repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                        }
                    }
                    
                    // Only Plain Excel (Int2 1) reaches the import warning; every other format
                    // breaks out here.
                    if (repOpt.Int2 != 1) break; // Not plain excel, proceed
                    
                    // Check for plain excel warning
                    var message = GlobalVars.DEBUG_MODE 
                        ? "Plain excel may not import directly in offline tool. To import in offline tool, either use 'Govt. Template' option or 'CSV File' option. Would you like to continue?"
                        : "Plain excel may not import directly in offline tool. To import in offline tool, please use 'CSV File' option. Would you like to continue?";
                    
                    // Yes accepts Plain Excel. No loops back to the format dialog with the same
                    // DTO.
                    if (PopupService.Instance.AskYesNo(message, "Can't Import"))
                    {
                        break;
                    }
                }
                
                // Reached after break; the pre-filled branch has already shown its page and
                // returned.
                ShowGSTR1Report(repOpt, options);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching GSTR-1 eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Uses the same page wiring as ShowIFFReport. Modify relaunches LaunchGSTR1EReturn without
        /// the caller's dates, and CustomActionNew must succeed before ProcessGSTR1EReturn runs.
        /// </summary>
        private static void ShowGSTR1Report(RepOptionsDTO repOpt, List<int> options)
        {
            repOpt.DoNotLoadSavedRepopt = false;
            
            var repOptionsVM = new RepOptionsViewModel();
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation
            
            frmRepOptionsPage page = null;
            page = new frmRepOptionsPage(repOptionsVM, (result) =>
            {
                if (!result) // Modified pressed - navigate back
                {
                    Application.Current.Dispatcher.InvokeAsync(() => LaunchGSTR1EReturn(), DispatcherPriority.Background);
                    return;
                }
                
                if (!repOptionsVM.CustomActionNew())
                {
                    repOptionsVM.OnProcessingComplete?.Invoke();
                    return;
                }
                
                ProcessGSTR1EReturn(repOpt, repOptionsVM);
            });
            
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Process GSTR-1 e-Return asynchronously to prevent UI blocking
        /// </summary>
        private static void ProcessGSTR1EReturn(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            // For Direct Upload (int2 == 5), need to generate JSON first then upload
            if (repOpt.Int2 == 5)
            {
                // Direct Upload runs without an export-folder check, on a background STA worker. A
                // clean run uploads the generated file; a run with errors shows the GSTR1 error
                // list.
                PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
                
                var workerThread = new Thread(() =>
                {
                    try
                    {
                        string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                        
                        string outputPath = "";
                        string errorMsg = "";
                        bool gstReturnErrorFound = false;
                        bool isDirectPrint = false;
                        
                        dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                        
                        bizMgr.ProcessGSTeReturn4SyteRia(
                            repOpt.ProjectName, repOpt.CsrName, xml, 
                            ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                        
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            PopupService.Instance.HideBusyOverlay();
                            
                            // As in IFF, errors block the upload until the user presses Proceed.
                            // Proceed regenerates with isDirectPrint true through
                            // ProcessAndUploadDirect, labelled GSTR-1.
                            if (gstReturnErrorFound)
                            {
                                // Show error report with "Proceed with Direct Upload" button
                                var errRepOpt = new RepOptionsDTO();
                                CommonFnc.initRepOptFields(errRepOpt);
                                errRepOpt.ProjectName = "BMBS1";
                                errRepOpt.RepID = 4091;
                                errRepOpt.CsrName = "CSR_GST_ShowErrList";
                                errRepOpt.UseEReturn = false;
                                errRepOpt.UsedForSyteRia = true;
                                errRepOpt.RepTitle = "GSTR1 Error List";
                                errRepOpt.Caption = "GSTR1 Error List";
                                errRepOpt.ShowOnLV = true;
                                errRepOpt.UsedForScrRepOnly = true;
                                errRepOpt.lvwAllowSorting = true;
                                errRepOpt.SmallFont = true;
                                errRepOpt.DirectPrintFromGrid = true;
                                
                                errRepOpt.GSTReturnCategory = repOpt.GSTReturnCategory;
                                errRepOpt.RepSubID = repOpt.RepSubID;
                                errRepOpt.RepSubTitle = repOpt.RepSubTitle;
                                errRepOpt.StartDate = repOpt.StartDate;
                                errRepOpt.EndDate = repOpt.EndDate;
                                errRepOpt.Bool3 = repOpt.Bool3;
                                errRepOpt.Bool4 = repOpt.Bool4;
                                errRepOpt.Bool6 = repOpt.Bool6;
                                errRepOpt.Bool8 = repOpt.Bool8;
                                errRepOpt.Bool9 = repOpt.Bool9;
                                errRepOpt.Bool12 = repOpt.Bool12;
                                errRepOpt.Int2 = repOpt.Int2;
                                errRepOpt.Int3 = repOpt.Int3;
                                errRepOpt.tmpVchSeriesGrpCode = repOpt.tmpVchSeriesGrpCode;
                                errRepOpt.VchSeriesGrpName = repOpt.VchSeriesGrpName;
                                
                                var errOptionsVM = new RepOptionsViewModel();
                                errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
                                
                                var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
                                {
                                    RepOptionsVM = errOptionsVM,
                                    ShowProceedButton = true,
                                    ProceedButtonText = GetProceedButtonText(repOpt.Int2)
                                };
                                
                                errReportVM.ProceedCommand = new RelayCommand(_ => {
                                    NavigationService.Instance.GoBack();
                                    // GoBack comes first, so the upload's busy overlay and popups
                                    // appear over the page beneath the error grid.
                                    ProcessAndUploadDirect(repOpt, "GSTR-1");
                                });
                                
                                repOptionsVM.OnProcessingComplete?.Invoke();
                                
                                var errPage = new ReportGridView(errReportVM);
                                NavigationService.Instance.NavigateTo(errPage);
                                errReportVM.LoadDataAsync(errOptionsVM);
                                return;
                            }
                            else if (!string.IsNullOrEmpty(outputPath) && File.Exists(outputPath))
                            {
                                // The label passed here appears only in the upload's busy message.
                                StartDirectUpload(repOpt, outputPath, "GSTR-1");
                            }
                            else if (!string.IsNullOrEmpty(outputPath))
                            {
                                // Without a file, a non-empty outputPath is shown as the error
                                // text.
                                PopupService.Instance.ShowError("Error", outputPath);
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                // On this branch a non-empty outputPath without a file wins over
                                // errorMsg, the reverse of the IFF Direct Upload branch. Both are
                                // shown as errors rather than warnings.
                                PopupService.Instance.ShowError("Error", errorMsg);
                            }
                            
                            repOptionsVM.OnProcessingComplete?.Invoke();
                        });
                    }
                    catch (Exception ex)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            PopupService.Instance.HideBusyOverlay();
                            PopupService.Instance.ShowError("Error", ex.Message);
                            repOptionsVM.OnProcessingComplete?.Invoke();
                        });
                    }
                });
                
                workerThread.SetApartmentState(ApartmentState.STA);
                workerThread.IsBackground = true;
                workerThread.Start();
                // This return keeps the file-based branch below from running for Direct Upload.
                return;
            }
            
            // For JSON (int2 == 4) and other formats - validate export path
            if (!ValidateExportFilePath(repOpt.FilePath1, "GSTR-1 eReturn"))
            {
                // JSON, CSV, Plain Excel and the template all need an existing export folder
                // before any work starts.
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread2 = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (gstReturnErrorFound)
                        {
                            // Show error report with Proceed button
                            var errRepOpt = new RepOptionsDTO();
                            CommonFnc.initRepOptFields(errRepOpt);
                            errRepOpt.ProjectName = "BMBS1";
                            errRepOpt.RepID = 4091;
                            errRepOpt.CsrName = "CSR_GST_ShowErrList";
                            errRepOpt.UseEReturn = false;
                            errRepOpt.UsedForSyteRia = true;
                            errRepOpt.RepTitle = "GSTR1 Error List";
                            errRepOpt.Caption = "GSTR1 Error List";
                            errRepOpt.ShowOnLV = true;
                            errRepOpt.UsedForScrRepOnly = true;
                            errRepOpt.lvwAllowSorting = true;
                            errRepOpt.SmallFont = true;
                            errRepOpt.DirectPrintFromGrid = true;
                            
                            errRepOpt.GSTReturnCategory = repOpt.GSTReturnCategory;
                            errRepOpt.RepSubID = repOpt.RepSubID;
                            errRepOpt.RepSubTitle = repOpt.RepSubTitle;
                            errRepOpt.StartDate = repOpt.StartDate;
                            errRepOpt.EndDate = repOpt.EndDate;
                            errRepOpt.Bool3 = repOpt.Bool3;
                            errRepOpt.Bool4 = repOpt.Bool4;
                            errRepOpt.Bool6 = repOpt.Bool6;
                            errRepOpt.Bool8 = repOpt.Bool8;
                            errRepOpt.Bool9 = repOpt.Bool9;
                            errRepOpt.Bool12 = repOpt.Bool12;
                            errRepOpt.Int2 = repOpt.Int2;
                            errRepOpt.Int3 = repOpt.Int3;
                            errRepOpt.tmpVchSeriesGrpCode = repOpt.tmpVchSeriesGrpCode;
                            errRepOpt.VchSeriesGrpName = repOpt.VchSeriesGrpName;
                            
                            var errOptionsVM = new RepOptionsViewModel();
                            errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
                            
                            var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
                            {
                                RepOptionsVM = errOptionsVM,
                                ShowProceedButton = true,
                                ProceedButtonText = GetProceedButtonText(repOpt.Int2)
                            };
                            
                            errReportVM.ProceedCommand = new RelayCommand(_ => {
                                NavigationService.Instance.GoBack();
                                // Proceed on this path writes the file through
                                // ProcessGSTR1WithErrors instead of uploading.
                                ProcessGSTR1WithErrors(repOpt);
                            });
                            
                            repOptionsVM.OnProcessingComplete?.Invoke();
                            
                            var errPage = new ReportGridView(errReportVM);
                            NavigationService.Instance.NavigateTo(errPage);
                            errReportVM.LoadDataAsync(errOptionsVM);
                            return;
                        }
                        else if (!string.IsNullOrEmpty(outputPath))
                        {
                            // With no errors flagged, success is the word "successfully" in
                            // outputPath or an existing file there.
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GSTR-1 eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GSTR-1 eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GSTR-1 eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GSTR-1 eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            workerThread2.SetApartmentState(ApartmentState.STA);
            // STA is set before Start, as for every worker in this class.
            workerThread2.Start();
        }
        
        /// <summary>
        /// Show format selection dialog for GSTR-1 with Direct Upload, JSON, CSV File, Govt. Template and Plain Excel options
        /// In release mode, the Govt. Template option is not available
        /// </summary>
        private static int ShowGSTR1FormatSelectionDialog(string caption)
        {
            // Debug builds list five buttons and release builds four, so button 4 means the
            // template in debug and Plain Excel in release. LaunchGSTR1EReturn decodes it with the
            // same DEBUG_MODE split.
            var options = new List<string>();
            if (GlobalVars.DEBUG_MODE)
            {   
                options.Add("Direct Upload");
                options.Add("JSON");
                options.Add("CSV File");
                options.Add("As per Govt. Template");
                options.Add("Plain Excel");
            }
            else
            {
                options.Add("Direct Upload");
                options.Add("JSON");
                options.Add("CSV File");
                options.Add("Plain Excel");
            }
            // ID 4021 matches the GSTR-1 report's RepID.
            return PopupService.Instance.showOptionsGST(4021, "Report to be generated", options, caption);
        }

        /// <summary>
        /// Process GSTR-1 e-Return with errors - generates the file despite errors
        /// </summary>
        private static void ProcessGSTR1WithErrors(RepOptionsDTO repOpt)
        {
            // Rerun from the error grid's Proceed after GoBack. It holds no view model, so a bad
            // folder just returns. Otherwise it regenerates with isDirectPrint true and reports
            // failures as errors.
            if (!ValidateExportFilePath(repOpt.FilePath1, "GSTR-1 eReturn"))
            {
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = true;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowError("Error", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GSTR-1 eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowError("Error", errorMsg);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", ex.Message);
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.IsBackground = true;
            workerThread.Start();
        }
        #endregion

        #region GSTR-1 Error Report

        /// <summary>
        /// Show GSTR-1 Error Report in DataGrid
        /// </summary>
        public static void ShowGSTEReturnErrors(RepOptionsDTO sourceRepOpt)
        {
            // Builds a screen-only error-list DTO from a source return's period, sub-report,
            // Bool8, Bool12, Int2 and Int3. ProjectName comes from the source, and Caption takes
            // the source's RepTitle while RepTitle is fixed. No Proceed command or back handler is
            // set here.
            var errRepOpt = new RepOptionsDTO();
            CommonFnc.initRepOptFields(errRepOpt);
            
            errRepOpt.ProjectName = sourceRepOpt.ProjectName;
            errRepOpt.StartDate = sourceRepOpt.StartDate;
            errRepOpt.EndDate = sourceRepOpt.EndDate;
            errRepOpt.RepSubID = sourceRepOpt.RepSubID;
            errRepOpt.RepSubTitle = sourceRepOpt.RepSubTitle;
            errRepOpt.Bool8 = sourceRepOpt.Bool8;
            errRepOpt.Bool12 = sourceRepOpt.Bool12;
            errRepOpt.Int2 = sourceRepOpt.Int2;
            errRepOpt.Int3 = sourceRepOpt.Int3;
            
            // Essential for display
            errRepOpt.ShowOnLV = true;
            errRepOpt.UsedForScrRepOnly = true;
            errRepOpt.lvwAllowSorting = true;
            errRepOpt.SmallFont = true;
            errRepOpt.DirectPrintFromGrid = true;
            errRepOpt.UnloadScreenAfterPrinting = false;
            
            errRepOpt.RepID = 4091;
            errRepOpt.RepTitle = "GSTR1 Error List";
            errRepOpt.Caption = sourceRepOpt.RepTitle;
            errRepOpt.UseEReturn = false;
            errRepOpt.CsrName = "CSR_GST_ShowErrList";
            
            var errOptionsVM = new RepOptionsViewModel();
            errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
            
            // The grid's date filters start at the copied period.
            var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
            {
                RepOptionsVM = errOptionsVM,
                FilterFromDate = errRepOpt.StartDate,
                FilterToDate = errRepOpt.EndDate
            };
            
            var errPage = new ReportGridView(errReportVM);
            NavigationService.Instance.NavigateTo(errPage);
            errReportVM.LoadDataAsync(errOptionsVM);
        }

        #endregion

        #region Generic eReturn Launch

        /// <summary>
        /// Launch an eReturn by its type name
        /// </summary>
        public static void LaunchEReturn(string eReturnType, int repID)
        {
            try
            {
                // The type is matched after ToUpper, so "gstr3b" and "GSTR3B" both launch GSTR-3B.
                // Only GSTR3B and GSTR1 launch anything; GSTR9 gets an info popup and any other
                // name a warning. A null type throws inside the try and is reported through the
                // error popup. GSTR-1 is launched without dates.
                switch (eReturnType.ToUpper())
                {
                    case "GSTR3B":
                        LaunchGSTR3BEReturn();
                        break;
                    case "GSTR1":
                        LaunchGSTR1EReturn();
                        break;
                    case "GSTR9":
                        PopupService.Instance.ShowInfo("Coming Soon", "GSTR-9 eReturn will be implemented soon.");
                        break;
                    default:
                        PopupService.Instance.ShowWarning("Not Supported", $"{eReturnType} eReturn is not supported yet.");
                        break;
                }
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching {eReturnType} eReturn:\n\n{ex.Message}");
            }
        }

        #endregion

        #region GST Portal Upload

        /// <summary>
        /// Upload GSTR-1 / IFF JSON to GST portal and poll for the upload status
        /// </summary>
        public static async Task UploadGSTR1Data(RepOptionsDTO repOpt, string filePath, string fileName, int repAPIVersion)
        {
            // The steps run in this order: read the JSON file, check connectivity and the portal
            // user name, upload with OTP retries, poll the status with up to two 15-second waits,
            // log the outcome, and offer the error report when the portal processed the file with
            // errors. A missing or empty file returns without any message.
            string otp = "";
            bool processedWithErrFound = false;
            int count = 0;
            string uploadResponse = "";
            string errMsg = "";
            
            string exportPathMsg;
            // The export folder is resolved first and is used only for the log directory at the
            // end. Its warning message, if any, is shown even when the upload later stops early.
            string exportPath = GSTFunc.GetAppPathForExport(out exportPathMsg);
            if (!string.IsNullOrEmpty(exportPathMsg))
            {
                PopupService.Instance.ShowWarning("Export Path", exportPathMsg);
            }
            
            int recType;
            string reportStr;
            // RepID 4033 marks IFF, which gets the label "IFF" and record type 145. Anything else
            // is treated as GSTR-1 with record type 136. recType is passed to every portal call
            // and to the OTP prompt.
            if (repOpt.RepID == 4033)
            {
                reportStr = "IFF";
                recType = 145;
            }
            else
            {
                reportStr = "GSTR-1";
                recType = 136;
            }
            
            // The return period is the end month as two digits followed by the year. For example,
            // an EndDate in month 3 of year yyyy gives "03yyyy". StartDate plays no part.
            string retPrd = repOpt.EndDate.Month.ToString("00") + repOpt.EndDate.Year.ToString();
            
            if (!File.Exists(filePath))
            {
                return;
            }
            
            // The file is read whole and trimmed, so whitespace-only content counts as empty and
            // the method returns silently.
            string jsonStr = File.ReadAllText(filePath).Trim();
            if (string.IsNullOrEmpty(jsonStr))
            {
                return;
            }
            
            var bwsService = new BWSService();
            // Connectivity is checked before the user name, so with no connection the user-name
            // prompt is never reached.
            if (!await bwsService.isInternetAvailable())
            {
                PopupService.Instance.ShowWarning("Internet Connection Error !", "It seems that Internet Connection is not available on your machine");
                return;
            }
            
            if (string.IsNullOrEmpty(CompSettings.GSTR2AUserName))
            {
                // Yes opens the GST configuration page. Either answer ends the upload.
                if (PopupService.Instance.AskYesNo($"'GST Portal User Name' is not specified in GST configuration to upload '{reportStr}' File to GST portal. Do you want to configure now ?", "Invalid UserName !!"))
                {
                    NavigationService.Instance.NavigateTo(new CreateVATGSTPage());
                }
                return;
            }
            
            var gwsService = new GWSService();
            // The first upload is sent with an empty OTP. Item1 is success, Item2 the raw response
            // and Item3 an error text. On failure the reason is shown only when Item3 is
            // non-empty, and the method returns.
            var uploadResult = await gwsService.uploadGSTR1JSONFromGWS(repOpt, jsonStr, otp, 3, recType);
            if (!uploadResult.Item1)
            {
                if (!string.IsNullOrEmpty(uploadResult.Item3))
                {
                    PopupService.Instance.ShowWarning($"Upload {reportStr} !", $"File can not be uploaded.\nReason: {uploadResult.Item3}");
                }
                return;
            }
            
            uploadResponse = uploadResult.Item2 ?? "";
            string refID = "";
            string statusStr = "";
            bool otpCancelled = false;
            
            // Upload - ask for OTP while the portal requests one
            while (true)
            {
                // Each pass parses the latest response for reference_id and status_cd. A status_cd
                // of "1" is treated as an OTP request: the user is asked, and the upload is resent
                // with that OTP. Any other status ends the loop, and so does cancelling the OTP
                // prompt. A status of "0" or no status takes error.message as the reason when an
                // error object exists.
                try
                {
                    var uploadJson = JObject.Parse(uploadResponse);
                    refID = uploadJson["reference_id"]?.ToString() ?? "";
                    statusStr = uploadJson["status_cd"]?.ToString() ?? "";
                    if (string.IsNullOrEmpty(statusStr) || statusStr == "0")
                    {
                        if (uploadJson["error"] != null)
                        {
                            errMsg = uploadJson["error"]?["message"]?.ToString() ?? "";
                        }
                    }
                }
                catch
                {
                }
                
                // A response that fails to parse leaves refID and statusStr as they were. On the
                // first pass they are empty, so the loop exits; after an OTP retry statusStr is
                // still "1", so the OTP is asked for again.
                if (statusStr != "1")
                {
                    break;
                }
                
                var uploadOtp = PopupService.Instance.GetGSTR2AOTP(recType, false);
                if (!uploadOtp.Item2)
                {
                    otpCancelled = true;
                    break;
                }
                
                otp = uploadOtp.Item1;
                // A failed retry records Item3 as the reason, and the next pass still parses
                // whatever Item2 held; a null Item2 becomes an empty string.
                var retryResult = await gwsService.uploadGSTR1JSONFromGWS(repOpt, jsonStr, otp, 3, recType);
                uploadResponse = retryResult.Item2 ?? "";
                if (!retryResult.Item1 && !string.IsNullOrEmpty(retryResult.Item3))
                {
                    errMsg = retryResult.Item3;
                }
            }
            
            // A cancelled OTP takes precedence over any recorded error for the message. Neither
            // case returns: if a reference id was obtained, the status check below still runs.
            if (otpCancelled)
            {
                PopupService.Instance.ShowWarning($"Upload {reportStr} !", $"You have not entered OTP. Therefore {reportStr} File can not be uploaded.");
            }
            else if (!string.IsNullOrEmpty(errMsg))
            {
                PopupService.Instance.ShowWarning($"Upload {reportStr} !", $"File can not be uploaded.\nReason: {errMsg}");
            }
            
            // respStr is started now and completed after the status check with the final status
            // text. DateTime.Now reads the machine clock and is formatted with the current
            // culture.
            string respStr = string.Format("{0}Generated on :{1} for GST No. : {2} for period :{3}. Reference id : {4}",
                reportStr, DateTime.Now, CompSettings.GSTNo, retPrd, refID);
            
            // Status check
            if (!string.IsNullOrEmpty(refID))
            {
                // Status polling runs only when the upload returned a reference id. The OTP is
                // reset so the first status request goes without one, and errMsg is cleared so the
                // log then reflects only status-stage errors.
                otp = "";
                string statusResponse = "";
                errMsg = "";
                // When the first status request fails, Item3 is shown if present and polling is
                // skipped. statusStr then still holds the upload stage's last value for the log.
                var validateResult = await gwsService.validateGSTR1JSONOnGWS(repOpt, refID, otp, 3, recType);
                if (validateResult.Item1)
                {
                    statusResponse = validateResult.Item2 ?? "";
                    bool proceed1 = false;
                    // Each pass re-reads status_cd from the latest status response and acts on it.
                    // "1" asks for an OTP and queries again, "P" saves the return details and goes
                    // back, "ER" shows error_report.error_msg, "PE" flags errors for the report
                    // offer, "IP" or "REC" waits, and anything else stops polling.
                    while (true)
                    {
                        statusStr = "";
                        try
                        {
                            statusStr = JObject.Parse(statusResponse)["status_cd"]?.ToString() ?? "";
                        }
                        catch
                        {
                        }
                        
                        if (statusStr == "1")
                        {
                            // With an OTP, the status is queried again and the loop restarts
                            // without touching the wait counter. Cancelling shows a warning and
                            // stops polling.
                            var statusOtp = PopupService.Instance.GetGSTR2AOTP(recType, false);
                            if (statusOtp.Item2)
                            {
                                otp = statusOtp.Item1;
                                statusResponse = (await gwsService.validateGSTR1JSONOnGWS(repOpt, refID, otp, 3, recType)).Item2 ?? "";
                                continue;
                            }
                            PopupService.Instance.ShowWarning($"Upload {reportStr} !", $"You have not entered OTP. Therefore can not receive {reportStr} File status.");
                            break;
                        }
                        
                        if (statusStr == "P")
                        {
                            // On Processed, the upload is recorded through saveGSTReturnDetInGWS
                            // with the period, the record type and the JSON. The user is told, and
                            // navigation goes back one page.
                            await gwsService.saveGSTReturnDetInGWS(retPrd, recType, "U", 3, jsonStr, 0.0, 0.0);
                            PopupService.Instance.ShowInfo($"Upload {reportStr} !", $"{reportStr} Uploaded successfully.");
                            NavigationService.Instance.GoBack();
                            break;
                        }
                        
                        if (statusStr == "ER")
                        {
                            try
                            {
                                // The portal's error_report.error_msg becomes the reason. A
                                // missing field or an unparsable response leaves errMsg empty, and
                                // then no warning is shown.
                                errMsg = JObject.Parse(statusResponse)["error_report"]?["error_msg"]?.ToString() ?? "";
                            }
                            catch
                            {
                            }
                            if (!string.IsNullOrEmpty(errMsg))
                            {
                                PopupService.Instance.ShowWarning($"Upload {reportStr} !", $"File can not be uploaded.\nReason: {errMsg}");
                            }
                            break;
                        }
                        
                        if (statusStr == "PE")
                        {
                            try
                            {
                                // For processed-with-errors, when the response has an
                                // error_report, the whole status response is kept in errMsg so
                                // that it ends up in UploadErrLog.txt. processedWithErrFound then
                                // triggers the error-report offer after logging.
                                if (JObject.Parse(statusResponse)["error_report"] != null)
                                {
                                    errMsg = statusResponse;
                                    processedWithErrFound = true;
                                }
                            }
                            catch
                            {
                            }
                            break;
                        }
                        
                        // Any status other than IP or REC that reaches this point ends polling,
                        // and statusStr keeps it for the log text.
                        if (statusStr != "IP" && statusStr != "REC")
                        {
                            break;
                        }
                        
                        // Under process - wait and check again
                        if (count > 1)
                        {
                            // Wait budget trace. On the first IP, count is 0 and the user is
                            // asked; Yes sets proceed1, waits 15 s, makes count 1 and re-reads the
                            // status. Still IP with count 1 gives another 15 s wait, and count
                            // becomes 2. Still IP then means count > 1, so this notice ends
                            // polling. That is at most two waits, about 30 seconds.
                            PopupService.Instance.ShowInfo($"Upload {reportStr} !", $"{reportStr} upload is still 'Under Process'. Kindly check GSTR-1 details on GST Portal.");
                            break;
                        }
                        
                        // The question is asked only on the first under-process answer; No ends
                        // polling without waiting.
                        if (count == 0)
                        {
                            if (!PopupService.Instance.AskYesNo($"{reportStr} upload is 'Under Process'. Do you want to wait for 15-30 seconds for final status ?", $"Upload {reportStr} !"))
                            {
                                break;
                            }
                            proceed1 = true;
                        }
                        
                        if (proceed1)
                        {
                            // Task.Delay waits without blocking the calling thread, so the UI
                            // stays responsive when this method runs on it. The next query reuses
                            // the last OTP.
                            await Task.Delay(15000);
                            count++;
                            statusResponse = (await gwsService.validateGSTR1JSONOnGWS(repOpt, refID, otp, 3, recType)).Item2 ?? "";
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(validateResult.Item3))
                {
                    PopupService.Instance.ShowWarning($"Upload {reportStr} !", $"File can not be uploaded.\nReason: {validateResult.Item3}");
                }
            }
            
            string statusText;
            // Maps the portal codes to the words written in the log: P, PE, ER, and both IP and
            // REC. Any other code, including "1" or an empty string, is written as it is.
            switch (statusStr)
            {
                case "P":
                    statusText = "Processed";
                    break;
                case "PE":
                    statusText = "Processed with errors";
                    break;
                case "ER":
                    statusText = "Error";
                    break;
                case "IP":
                case "REC":
                    statusText = "Under Process";
                    break;
                default:
                    statusText = statusStr;
                    break;
            }
            respStr = respStr + " Report Status : " + statusText;
            
            // Write upload logs
            try
            {
                // Logs go to an UploadGSTR1Temp folder under the export path, created when
                // missing. If exportPath came back empty, Path.Combine yields a relative folder
                // resolved against the current directory.
                string logDir = Path.Combine(exportPath, "UploadGSTR1Temp");
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }
                
                // The response log grows by one line per upload and is never cleared by this
                // method.
                File.AppendAllText(Path.Combine(logDir, "UploadResponseLog.txt"), respStr + Environment.NewLine);
                
                // The error log is replaced each time, so it holds only the latest upload's
                // errMsg, which may be empty.
                string errLogPath = Path.Combine(logDir, "UploadErrLog.txt");
                if (File.Exists(errLogPath))
                {
                    File.Delete(errLogPath);
                }
                File.WriteAllText(errLogPath, errMsg ?? "");
            }
            catch (Exception)
            {
            }
            
            // Logging failures are swallowed above, so this offer is reached either way. The error
            // report opens with the same record type used for the upload.
            if (processedWithErrFound && PopupService.Instance.AskYesNo("Some errors found while uploading GSTR-1 data on GST Portal. Do you want to view error report ?", "Error Found !!"))
            {
                ShowGSTR1Errors(repOpt, recType);
            }
        }

        /// <summary>
        /// Get the Proceed button caption for the error report based on the output format
        /// </summary>
        private static string GetProceedButtonText(int int2)
        {
            // Int2 follows the GSTR-1/IFF format numbering: 5 is Direct Upload, 4 JSON and 1 Plain
            // Excel. Any other value, such as 3 for CSV or 0 for the template, gets the generic
            // caption.
            switch (int2)
            {
                case 5:
                    return "Proceed with Direct Upload";
                case 4:
                    return "Proceed with JSON";
                case 1:
                    return "Proceed with Plain Excel";
                default:
                    return "Proceed with Generation";
            }
        }

        /// <summary>
        /// Process direct upload to GST portal
        /// </summary>
        private static void ProcessAndUploadDirect(RepOptionsDTO repOpt, string uploadLabel)
        {
            // Rerun from an error grid's Proceed. It regenerates with isDirectPrint true and, if
            // the output is an existing file, starts the upload. It holds no view model, so
            // nothing signals completion. Failures show as errors, with errorMsg before outputPath
            // text; a run that yields neither a file nor any text shows nothing.
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = true;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath) && File.Exists(outputPath))
                        {
                            // Upload follows only when the generator's output is a file that
                            // exists on disk.
                            StartDirectUpload(repOpt, outputPath, uploadLabel);
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowError("Error", errorMsg);
                        }
                        else if (!string.IsNullOrEmpty(outputPath))
                        {
                            // Without a file, a non-empty outputPath is the error text.
                            PopupService.Instance.ShowError("Error", outputPath);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", ex.Message);
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.IsBackground = true;
            workerThread.Start();
        }
        
        /// <summary>
        /// Start direct upload to GST portal with return mode
        /// </summary>
        private static void StartDirectUpload(RepOptionsDTO repOpt, string outputPath, string uploadLabel)
        {
            // This guard covers callers that pass a missing file; it returns silently.
            if (string.IsNullOrEmpty(outputPath) || !File.Exists(outputPath))
            {
                return;
            }
            
            var filePath = outputPath;
            // The file name is taken from the path and passed on to whichever uploader runs.
            var fileName = Path.GetFileName(filePath);
            
            PopupService.Instance.ShowBusyOverlay($"Uploading {uploadLabel} data to GST Portal...", "");
            
            // This callback opens ShowGSTR1Errors with the captured repOpt and the record type
            // that the uploader supplies.
            Action<bool, int> showErrorReport = (isGSTR1wefMay25, recType) =>
            {
                ShowGSTR1Errors(repOpt, recType);
            };
            
            // Task.Run moves the GSP lookups off the UI thread. Both lookups pass the GSTR-1
            // report code, including for IFF. The upload itself then runs back on the UI thread.
            Task.Run(async () =>
            {
                try
                {
                    var gwsService = new GWSService();
                    int gspCode = await gwsService.gspSelectionService((int)Enums.GSTOfflineReport.GSTR1, false);
                    int repAPIVersion = await gwsService.getReportAPIVersionFromGWS((int)Enums.GSTOfflineReport.GSTR1, false);
                    
                    // Dispatcher.Invoke with an async lambda returns that lambda's Task. Awaiting
                    // it keeps Task.Run's try block open until the upload finishes, so upload
                    // exceptions also reach the catch below. The lambda starts on the UI thread
                    // and its continuations return there, which the popups need.
                    await Application.Current.Dispatcher.Invoke(async () =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        // Only two GSP codes lead to an upload. For any other code the overlay is
                        // hidden and nothing else happens.
                        if (gspCode == (int)Enums.GSP_Code.gstcafe)
                        {
                            var gstFunc = new GSTFunc();
                            bool uploaded = false;
                            // The callbacks route yes/no questions, warnings and OTP prompts to
                            // PopupService. uploaded turns true the first time the warning
                            // callback runs, and only then does navigation go back a page.
                            await gstFunc.UploadGSTR1DataWithGSTCafe(
                                repOpt, filePath, fileName, 0.0, 0.0, repAPIVersion,
                                (title, msg) => PopupService.Instance.AskYesNo(msg, title),
                                (title, msg) => { PopupService.Instance.ShowWarning(title, msg); uploaded = true; },
                                (recType) => PopupService.Instance.GetGSTR2AOTP(recType, false),
                                showErrorReport
                            );
                            if (uploaded)
                            {
                                NavigationService.Instance.GoBack();
                            }
                        }
                        else if (gspCode == (int)Enums.GSP_Code.complybooks)
                        {
                            // This branch uses UploadGSTR1Data in this class, whose Processed
                            // status handler goes back a page itself.
                            await UploadGSTR1Data(repOpt, filePath, fileName, repAPIVersion);
                        }
                    });
                }
                catch (Exception uploadEx)
                {
                    // Exceptions from the lookups or from either uploader are reported as a
                    // warning. HideBusyOverlay is repeated here because the failure may have come
                    // before the UI step hid it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowWarning("Upload Error!", uploadEx.Message);
                    });
                }
            });
        }
        
        /// <summary>
        /// Show GSTR-1 Error Report in DataGrid with category tabs
        /// </summary>
        public static void ShowGSTR1Errors(RepOptionsDTO sourceRepOpt, int recType = 0, string activityTrackerStr = "")
        {
            // Screen-only report 4037 for portal upload errors. It copies the source's period,
            // sub-report, section, Bool8, Int2 and Int3. The source's Bool12 becomes Bool1,
            // recType becomes Int1, and activityTrackerStr becomes Text1, with null turned into an
            // empty string.
            var errRepOpt = new RepOptionsDTO();
            CommonFnc.initRepOptFields(errRepOpt);
            
            errRepOpt.StartDate = sourceRepOpt.StartDate;
            errRepOpt.EndDate = sourceRepOpt.EndDate;
            errRepOpt.RepSubID = sourceRepOpt.RepSubID;
            errRepOpt.GSTReturnCategory = sourceRepOpt.GSTReturnCategory;
            errRepOpt.RepSubTitle = sourceRepOpt.RepSubTitle;
            errRepOpt.Bool8 = sourceRepOpt.Bool8;
            errRepOpt.Int2 = sourceRepOpt.Int2;
            errRepOpt.Int3 = sourceRepOpt.Int3;
            
            // Essential for display
            errRepOpt.lvwAllowSorting = true;
            errRepOpt.ShowOnLV = true;
            errRepOpt.UsedForScrRepOnly = true;
            errRepOpt.DirectPrintFromGrid = true;
            errRepOpt.SmallFont = true;
            errRepOpt.ForceSmallFont = true;
            
            // The caption switches to "IFF Errors" only when the source's RepSubID is 4033; any
            // other value gives "GSTR-1 Errors".
            if (sourceRepOpt.RepSubID == 4033)
            {
                errRepOpt.Caption = "IFF Errors";
            }
            else
            {
                errRepOpt.Caption = "GSTR-1 Errors";
            }
            errRepOpt.RepTitle = errRepOpt.Caption;
            errRepOpt.RepID = 4037;
            errRepOpt.Bool1 = sourceRepOpt.Bool12;
            errRepOpt.Int1 = recType; // Record type (136 = GSTR-1, 145 = IFF)
            errRepOpt.Text1 = activityTrackerStr ?? ""; // ActivityTrackerStr
            errRepOpt.CsrName = "CSR_GSTR1_Upload_Errors";
            
            var errOptionsVM = new RepOptionsViewModel();
            errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
            
            var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
            {
                RepOptionsVM = errOptionsVM
            };
            
            var errPage = new ReportGridView(errReportVM);
            NavigationService.Instance.NavigateTo(errPage);
            errReportVM.LoadDataAsync(errOptionsVM);
        }
        #endregion

        #region GST Refund S05 eReturn

        /// <summary>
        /// Launch GST Refund S05 eReturn
        /// Statement-3: On account of supplies made to SEZ unit/SEZ Developer (without payment of tax)
        /// </summary>
        public static void LaunchS05EReturn()
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("GST Refund S05 eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }

            try
            {
                // S05 builds its DTO once: a cancelled dialog returns, and there is no retry loop
                // or IsBasicOrDemo check.
                var repOpt = new RepOptionsDTO();
                CommonFnc.initRepOptFields(repOpt);

                repOpt.ProjectName = "BMBS1";
                repOpt.CsrName = "CSR_GSTRefund_S05";
                repOpt.RepID = 3885;
                repOpt.Caption = "GST Refund S05 eReturn";
                repOpt.RepTitle = "On account of supplies made to SEZ unit/ SEZ Developer (without payment of tax)";

                // Show format selection dialog (JSON, Govt Template, Plain Excel)
                int formatChoice = ShowS05FormatSelectionDialog(repOpt.Caption);
                if (formatChoice == 0) return; // Cancel

                // Configure report options
                var options = new List<int>();
                options.Add((int)Enums.RepOptions.UseStringDates);

                options.Add((int)Enums.RepOptions.StartDate);
                options.Add((int)Enums.RepOptions.EndDate);
                DateTime dt = CommonFnc.getLastVchDate();
                repOpt.StartDate = new DateTime(dt.Year, dt.Month, 1);
                // As in the other refund launchers, the range is day 1 of the last voucher's month
                // through the last voucher date.
                repOpt.EndDate = dt;

                options.Add((int)Enums.RepOptions.SpecialCharacter);
                repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";

                // Set format type based on selection
                if (formatChoice == 1) // JSON
                {
                    // The else branch catches everything else. Release button 2 and debug button 3
                    // both become Plain Excel (2), and debug button 2 becomes the template (1)
                    // only because DEBUG_MODE is true.
                    repOpt.Int1 = 3;
                }
                else if (formatChoice == 2 && GlobalVars.DEBUG_MODE) // As per Govt Template
                {
                    repOpt.Int1 = 1;
                }
                else // Plain Excel
                {
                    repOpt.Int1 = 2;
                }

                // Only add template file path option when Int1 == 1 (Govt Template)
                if (repOpt.Int1 == 1)
                {
                    // Only the template format gets a template-path option, starting at the
                    // Templates folder beside the application.
                    options.Add((int)Enums.RepOptions.TemplateFilePath);
                    repOpt.strTemplateFilePath = "eReturn Template File Path";
                    repOpt.TemplateFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Templates");
                }
                
                // Always add file path option
                options.Add((int)Enums.RepOptions.FilePath1);
                repOpt.strFilePath1 = "eReturn File Path";
                
                string tempExportPath;
                repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                
                if (!string.IsNullOrEmpty(tempExportPath))
                {
                    PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                }
                
                if (string.IsNullOrEmpty(repOpt.FilePath1))
                {
                    repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                }

                repOpt.UnloadScreenAfterPrinting = true;
                repOpt.UseEReturn = true;
                repOpt.ShowGSTeReturnMsg = true;
                // Bool2 starts true with no Bool2 option on the page. It is copied into the error
                // grid's DTO when errors are found.
                repOpt.Bool2 = true;
                repOpt.CustomAction = true; // Set for voucher selection
                repOpt.CustomActionType = 126; // S05 = 126

                // Launch S05 report with CustomAction for voucher selection
                repOpt.DoNotLoadSavedRepopt = false;
                ShowS05Report(repOpt, options);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching GST Refund S05 eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Show format selection dialog with JSON, Govt Template, and Plain Excel options
        /// In release mode, Govt. Template is not available
        /// </summary>
        private static int ShowS05FormatSelectionDialog(string caption)
        {
            // Same list and numbering as ShowFormatSelectionDialog, but registered under ID 3885,
            // the S05 RepID.
            var options = new List<string>();
            if (GlobalVars.DEBUG_MODE)
            {
                options.Add("JSON");
                options.Add("As per Govt. Template");
                options.Add("Plain Excel");
            }
            else
            {
                options.Add("JSON");
                options.Add("Plain Excel");
            }
            return PopupService.Instance.showOptionsGST(3885, "Report to be generated for", options, caption);
        }

        /// <summary>
        /// Show S05 report with options page for CustomAction workflow
        /// </summary>
        private static void ShowS05Report(RepOptionsDTO repOpt, List<int> options)
        {
            // Modify queues LaunchS05EReturn at Background priority. Confirm goes straight to
            // ProcessS05EReturn with the captured DTO.
            var repOptionsVM = new RepOptionsViewModel();
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation
            
            frmRepOptionsPage page = null;
            page = new frmRepOptionsPage(repOptionsVM, (result) =>
            {
                if (!result) // Modified pressed - navigate back
                {
                    Application.Current.Dispatcher.InvokeAsync(() => LaunchS05EReturn(), DispatcherPriority.Background);
                    return;
                }
                
                ProcessS05EReturn(repOpt, repOptionsVM);
            });
            
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Process S05 e-Return with error checking
        /// </summary>
        private static void ProcessS05EReturn(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            // If the generator reports errors, report 4091 opens with a "Proceed with Errors"
            // button; otherwise the usual success and warning handling applies. Each exit invokes
            // OnProcessingComplete.
            if (!ValidateExportFilePath(repOpt.FilePath1, "GST Refund S05 eReturn"))
            {
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (gstReturnErrorFound)
                        {
                            // Show error report grid with "Proceed with Errors" button
                            var errRepOpt = new RepOptionsDTO();
                            CommonFnc.initRepOptFields(errRepOpt);
                            errRepOpt.ProjectName = "BMBS1";
                            // Only the period, Int1, Bool2 and the voucher-series fields are
                            // copied from the return DTO into the error DTO.
                            errRepOpt.RepID = 4091;
                            errRepOpt.CsrName = "CSR_GST_ShowErrList";
                            errRepOpt.UseEReturn = false;
                            errRepOpt.UsedForSyteRia = true;
                            errRepOpt.RepTitle = "GST Refund S05 Error List";
                            errRepOpt.Caption = "GST Refund S05 Error List";
                            errRepOpt.ShowOnLV = true;
                            errRepOpt.UsedForScrRepOnly = true;
                            errRepOpt.lvwAllowSorting = true;
                            errRepOpt.SmallFont = true;
                            errRepOpt.DirectPrintFromGrid = true;
                            
                            errRepOpt.StartDate = repOpt.StartDate;
                            errRepOpt.EndDate = repOpt.EndDate;
                            errRepOpt.Int1 = repOpt.Int1;
                            errRepOpt.Bool2 = repOpt.Bool2;
                            errRepOpt.tmpVchSeriesGrpCode = repOpt.tmpVchSeriesGrpCode;
                            errRepOpt.VchSeriesGrpName = repOpt.VchSeriesGrpName;
                            
                            var errOptionsVM = new RepOptionsViewModel();
                            errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
                            
                            var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
                            {
                                RepOptionsVM = errOptionsVM,
                                ShowProceedButton = true,
                                ProceedButtonText = "Proceed with Errors"
                            };
                            
                            errReportVM.ProceedCommand = new RelayCommand(_ => {
                                NavigationService.Instance.GoBack();
                                // Proceed leaves the grid, then regenerates through
                                // ProcessS05WithErrors with the same captured DTO.
                                ProcessS05WithErrors(repOpt);
                            });
                            
                            // Processing is marked complete before the grid opens, so the later
                            // rerun has no view model to signal.
                            repOptionsVM.OnProcessingComplete?.Invoke();
                            
                            var errPage = new ReportGridView(errReportVM);
                            NavigationService.Instance.NavigateTo(errPage);
                            errReportVM.LoadDataAsync(errOptionsVM);
                            return;
                        }
                        else if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05 eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05 eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GST Refund S05 eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GST Refund S05 eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            // SetApartmentState has to come before Start for the worker to run as STA.
            workerThread.Start();
        }

        /// <summary>
        /// Process S05 with errors - used by error report Proceed button
        /// </summary>
        private static void ProcessS05WithErrors(RepOptionsDTO repOpt)
        {
            // Rerun from the S05 error grid: the same generation with isDirectPrint true and the
            // folder checked again, using warnings as the first pass does. There is no completion
            // callback, because processing was marked complete before the grid opened.
            if (!ValidateExportFilePath(repOpt.FilePath1, "GST Refund S05 eReturn"))
            {
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    // The first pass sent false; the DTO and XML are otherwise the same.
                    bool isDirectPrint = true;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05 eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05 eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GST Refund S05 eReturn", errorMsg);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GST Refund S05 eReturn:\n\n{ex.Message}");
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Start();
        }
        #endregion

        #region GST Refund S05B eReturn

        /// <summary>
        /// Launch GST Refund S05B eReturn
        /// Statement-3B: On account of Refund by recipient of deemed exports
        /// </summary>
        public static void LaunchS05BEReturn()
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("GST Refund S05B eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }

            try
            {
                // Built in one pass like S05, with a voucher/bill-date option added and
                // CustomActionType 127 in place of 126.
                var repOpt = new RepOptionsDTO();
                CommonFnc.initRepOptFields(repOpt);

                repOpt.ProjectName = "BMBS1";
                repOpt.CsrName = "CSR_GSTRefund_S05B";
                repOpt.RepID = 3887;
                repOpt.Caption = "GST Refund S05B eReturn";
                repOpt.RepTitle = "On account of refund by recipient of deemed exports";

                // Show format selection dialog (JSON, Govt Template, Plain Excel)
                int formatChoice = ShowS05BFormatSelectionDialog(repOpt.Caption);
                if (formatChoice == 0) return; // Cancel

                // Configure report options
                var options = new List<int>();
                options.Add((int)Enums.RepOptions.UseStringDates);

                options.Add((int)Enums.RepOptions.StartDate);
                options.Add((int)Enums.RepOptions.EndDate);
                DateTime dt = CommonFnc.getLastVchDate();
                repOpt.StartDate = new DateTime(dt.Year, dt.Month, 1);
                repOpt.EndDate = dt;

                options.Add((int)Enums.RepOptions.VchPurcBillDateChs);
                options.Add((int)Enums.RepOptions.SpecialCharacter);
                repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";

                // Set format type based on selection
                if (formatChoice == 1) // JSON
                {
                    // The mapping matches S05: button 1 gives JSON (3), debug button 2 the
                    // template (1), and anything else Plain Excel (2).
                    repOpt.Int1 = 3;
                }
                else if (formatChoice == 2 && GlobalVars.DEBUG_MODE) // As per Govt Template
                {
                    repOpt.Int1 = 1;
                }
                else // Plain Excel
                {
                    repOpt.Int1 = 2;
                }

                // Only add template file path option when Int1 == 1 (Govt Template)
                if (repOpt.Int1 == 1)
                {
                    // The template path is offered only when Int1 is 1.
                    options.Add((int)Enums.RepOptions.TemplateFilePath);
                    repOpt.strTemplateFilePath = "eReturn Template File Path";
                    repOpt.TemplateFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Templates");
                }
                
                // Always add file path option
                options.Add((int)Enums.RepOptions.FilePath1);
                repOpt.strFilePath1 = "eReturn File Path";
                
                string tempExportPath;
                repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                
                if (!string.IsNullOrEmpty(tempExportPath))
                {
                    PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                }
                
                if (string.IsNullOrEmpty(repOpt.FilePath1))
                {
                    repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                }
                
                repOpt.UnloadScreenAfterPrinting = true;
                repOpt.UseEReturn = true;
                repOpt.ShowGSTeReturnMsg = true;
                repOpt.CustomAction = true; // Set for voucher selection
                repOpt.CustomActionType = 127; // S05B = 127

                // Launch S05B report with CustomAction for voucher selection
                repOpt.DoNotLoadSavedRepopt = false;
                ShowS05BReport(repOpt, options);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching GST Refund S05B eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Show format selection dialog with JSON, Govt Template, and Plain Excel options
        /// In release mode, Govt. Template is not available
        /// </summary>
        private static int ShowS05BFormatSelectionDialog(string caption)
        {
            var options = new List<string>();
            if (GlobalVars.DEBUG_MODE)
            {
                options.Add("JSON");
                options.Add("As per Govt. Template");
                options.Add("Plain Excel");
            }
            else
            {
                options.Add("JSON");
                options.Add("Plain Excel");
            }
            // ID 3887 is the S05B RepID.
            return PopupService.Instance.showOptionsGST(3887, "Report to be generated for", options, caption);
        }

        /// <summary>
        /// Show S05B report with options page for CustomAction workflow
        /// </summary>
        private static void ShowS05BReport(RepOptionsDTO repOpt, List<int> options)
        {
            // Same wiring as ShowS05Report: Modify queues LaunchS05BEReturn, and confirm goes
            // straight to ProcessS05BEReturn.
            var repOptionsVM = new RepOptionsViewModel();
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation
            
            frmRepOptionsPage page = null;
            page = new frmRepOptionsPage(repOptionsVM, (result) =>
            {
                if (!result) // Modified pressed - navigate back
                {
                    Application.Current.Dispatcher.InvokeAsync(() => LaunchS05BEReturn(), DispatcherPriority.Background);
                    return;
                }
                
                ProcessS05BEReturn(repOpt, repOptionsVM);
            });
            
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Process S05B e-Return with error checking
        /// </summary>
        private static void ProcessS05BEReturn(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            // Same flow as ProcessS05EReturn with S05B titles. Errors open report 4091 with
            // "Proceed with Errors", and each exit invokes OnProcessingComplete.
            if (!ValidateExportFilePath(repOpt.FilePath1, "GST Refund S05B eReturn"))
            {
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (gstReturnErrorFound)
                        {
                            // Show error report grid with "Proceed with Errors" button
                            var errRepOpt = new RepOptionsDTO();
                            CommonFnc.initRepOptFields(errRepOpt);
                            errRepOpt.ProjectName = "BMBS1";
                            // The error DTO uses the shared error-list report and copies the
                            // period, Int1, Bool2 and voucher-series fields from the return DTO.
                            errRepOpt.RepID = 4091;
                            errRepOpt.CsrName = "CSR_GST_ShowErrList";
                            errRepOpt.UseEReturn = false;
                            errRepOpt.UsedForSyteRia = true;
                            errRepOpt.RepTitle = "GST Refund S05B Error List";
                            errRepOpt.Caption = "GST Refund S05B Error List";
                            errRepOpt.ShowOnLV = true;
                            errRepOpt.UsedForScrRepOnly = true;
                            errRepOpt.lvwAllowSorting = true;
                            errRepOpt.SmallFont = true;
                            errRepOpt.DirectPrintFromGrid = true;
                            
                            errRepOpt.StartDate = repOpt.StartDate;
                            errRepOpt.EndDate = repOpt.EndDate;
                            errRepOpt.Int1 = repOpt.Int1;
                            errRepOpt.Bool2 = repOpt.Bool2;
                            errRepOpt.tmpVchSeriesGrpCode = repOpt.tmpVchSeriesGrpCode;
                            errRepOpt.VchSeriesGrpName = repOpt.VchSeriesGrpName;
                            
                            var errOptionsVM = new RepOptionsViewModel();
                            errOptionsVM.showFormScrRep(new List<int>(), errRepOpt, errRepOpt.RepID);
                            
                            var errReportVM = new ReportGridViewModel(errOptionsVM.RepOpt, errOptionsVM.RepID, errOptionsVM.Options)
                            {
                                RepOptionsVM = errOptionsVM,
                                ShowProceedButton = true,
                                ProceedButtonText = "Proceed with Errors"
                            };
                            
                            errReportVM.ProceedCommand = new RelayCommand(_ => {
                                NavigationService.Instance.GoBack();
                                // The rerun goes through ProcessS05BWithErrors with the same DTO.
                                ProcessS05BWithErrors(repOpt);
                            });
                            
                            repOptionsVM.OnProcessingComplete?.Invoke();
                            
                            var errPage = new ReportGridView(errReportVM);
                            NavigationService.Instance.NavigateTo(errPage);
                            errReportVM.LoadDataAsync(errOptionsVM);
                            return;
                        }
                        else if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05B eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05B eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GST Refund S05B eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GST Refund S05B eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Start();
        }

        /// <summary>
        /// Process S05B with errors - used by error report Proceed button
        /// </summary>
        private static void ProcessS05BWithErrors(RepOptionsDTO repOpt)
        {
            // Rerun from the S05B error grid: the folder is checked again, generation runs with
            // isDirectPrint true, and there is no view model to signal.
            if (!ValidateExportFilePath(repOpt.FilePath1, "GST Refund S05B eReturn"))
            {
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = true;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05B eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GST Refund S05B eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GST Refund S05B eReturn", errorMsg);
                        }
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GST Refund S05B eReturn:\n\n{ex.Message}");
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Start();
        }
        #endregion

        #region Helper Methods - Navigation

        /// <summary>
        /// Blocking version of navigation to ReportGridView.
        /// Uses DispatcherFrame to block until the report page navigates back.
        /// </summary>
        public static void LaunchReportBlocking(int repID, RepOptionsDTO repOpt)
        {
            // A DispatcherFrame lets this call wait for the user without freezing the UI.
            // PushFrame below runs a nested message loop until OnBackNavigation sets Continue to
            // false. It must be called on the UI thread, and if back navigation never fires, the
            // call does not return.
            var frame = new DispatcherFrame();
            
            var repOptionsVM = new RepOptionsViewModel();
            // The report ID comes from the repID argument, not from repOpt.RepID.
            repOptionsVM.showFormScrRep(new List<int>(), repOpt, repID);
            
            var reportVM = new ReportGridViewModel(repOptionsVM.RepOpt, repOptionsVM.RepID, repOptionsVM.Options)
            {
                RepOptionsVM = repOptionsVM,
                OnBackNavigation = () => frame.Continue = false
            };
            
            var page = new ReportGridView(reportVM);
            NavigationService.Instance.NavigateTo(page);
            // Loading starts before the frame is pushed, so it runs inside the nested loop.
            reportVM.LoadDataAsync(repOptionsVM);
            
            Dispatcher.PushFrame(frame);
        }
        #endregion

        #region S01A eReturn (GSTR-1A / GST Refund Statement-1A)

        /// <summary>
        /// Launch GST Refund Statement-1A eReturn
        /// </summary>
        public static void LaunchS01AEReturn()
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("GST Refund Statement-1A eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }
            
            try
            {
                RepOptionsDTO repOpt;
                int btnType;
                List<int> options;
                bool canProceedWith;
                
                // Each pass rebuilds the DTO. A refused JSON choice repeats the format dialog, and
                // a refused Plain Excel choice returns.
                do
                {
                    repOpt = new RepOptionsDTO();
                    CommonFnc.initRepOptFields(repOpt);
                    
                    repOpt.ProjectName = "BMBS1";
                    repOpt.CsrName = "CSR_GSTR1A";
                    repOpt.RepID = 3785;
                    repOpt.RepTitle = "GST Refund Statement-1A eReturn";
                    repOpt.Caption = repOpt.RepTitle;
                    // Int3 is fixed at 1 and the list-view flags are off before the dialog;
                    // CustomActionType 123 is set only after the loop.
                    repOpt.Int3 = 1;
                    repOpt.SmallFont = true;
                    repOpt.ShowGSTeReturnMsg = true;
                    repOpt.ShowOnLV = false;
                    repOpt.lvwAllowSorting = false;
                    repOpt.UsedForScrRepOnly = false;
                    
                    // Show format selection dialog
                    btnType = ShowS01AFormatSelectionDialog(repOpt.Caption);
                    if (btnType == 0) return; // Cancel
                    
                    // Configure report options
                    options = new List<int>();
                    options.Add((int)Enums.RepOptions.UseStringDates);
                    
                    options.Add((int)Enums.RepOptions.StartDate);
                    options.Add((int)Enums.RepOptions.EndDate);
                    DateTime dt = CommonFnc.getLastVchDate();
                    repOpt.StartDate = new DateTime(dt.Year, dt.Month, 1);
                    repOpt.EndDate = dt;
                    
                    options.Add((int)Enums.RepOptions.VchPurcBillDateChs);
                    repOpt.VchPurcBillDateChs = "V";
                    
                    // Debit and credit notes start included.
                    options.Add((int)Enums.RepOptions.Bool2); // Inc CrDrNote
                    repOpt.strBool2 = "Include Dr/Cr Note ?";
                    repOpt.Bool2 = true;
                    
                    options.Add((int)Enums.RepOptions.SpecialCharacter);
                    repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";
                    
                    repOpt.UnloadScreenAfterPrinting = true;
                    repOpt.UseEReturn = true;
                    repOpt.ShowGSTeReturnMsg = true;
                    
                    // Validate based on selection
                    canProceedWith = true;
                    string errorMsg = "";
                    if (btnType == 1)
                    {
                        // JSON
                        if (IsBasicOrDemo(out errorMsg))
                        {
                            PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            canProceedWith = false;
                        }
                        else
                        {
                            // The format numbering matches the other refund launchers: 3 JSON, 1
                            // template, 2 Plain Excel.
                            repOpt.Int1 = 3;
                        }
                    }
                    else if (btnType == 2 && GlobalVars.DEBUG_MODE)
                    {
                        // As per Govt Template
                        repOpt.Int1 = 1;
                    }
                    else if (btnType == 2 && !GlobalVars.DEBUG_MODE || btnType == 3) // Plain Excel
                    {
                        // Precedence makes this (release button 2) or debug button 3, both Plain
                        // Excel; a refusal returns from the launch.
                        if (!CheckIfAppDetailsValid(out errorMsg))
                        {
                            canProceedWith = false;
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            }
                            return;
                        }
                        else
                        {
                            repOpt.Int1 = 2;
                        }
                    }
                    
                } while (!canProceedWith);
                
                // Only the template format, which is available in debug builds alone, gets a
                // template-path option.
                if (repOpt.Int1 == 1) // Govt Template - need template path
                {
                    options.Add((int)Enums.RepOptions.TemplateFilePath);
                    repOpt.strTemplateFilePath = "eReturn Template File Path";
                    repOpt.TemplateFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Templates");
                }

                options.Add((int)Enums.RepOptions.FilePath1);
                repOpt.strFilePath1 = "eReturn File Path";
                
                string tempExportPath;
                repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                
                if (!string.IsNullOrEmpty(tempExportPath))
                {
                    PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                }
                
                if (string.IsNullOrEmpty(repOpt.FilePath1))
                {
                    repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                }
                
                // CustomAction with type 123 is set on the accepted DTO just before the page is
                // built.
                repOpt.CustomAction = true;
                repOpt.CustomActionType = 123;
                repOpt.DoNotLoadSavedRepopt = false;
                ShowS01AReport(repOpt, options);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching S01A eReturn:\n\n{ex.Message}");
            }
        }
        
        /// <summary>
        /// Modify queues LaunchS01AEReturn. Confirm calls ProcessS01AEReturn directly, with no
        /// CustomActionNew step in this callback.
        /// </summary>
        private static void ShowS01AReport(RepOptionsDTO repOpt, List<int> options)
        {
            var repOptionsVM = new RepOptionsViewModel();
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation
            
            frmRepOptionsPage page = null;
            page = new frmRepOptionsPage(repOptionsVM, (result) =>
            {
                if (!result) // Modified pressed - navigate back
                {
                    Application.Current.Dispatcher.InvokeAsync(() => LaunchS01AEReturn(), DispatcherPriority.Background);
                    return;
                }
                ProcessS01AEReturn(repOpt, repOptionsVM);
            });
            
            NavigationService.Instance.NavigateTo(page);
        }

        /// <summary>
        /// Process S01A e-Return asynchronously to prevent UI blocking
        /// </summary>
        private static void ProcessS01AEReturn(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            // The folder check uses the repOpt argument, while the worker serialises
            // repOptionsVM.RepOpt and reads ProjectName and CsrName from it.
            if (!ValidateExportFilePath(repOpt.FilePath1, "GST Refund Statement-1A eReturn"))
            {
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            // Show busy overlay and process
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    // Convert repOpt to XML
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOptionsVM.RepOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;
                    
                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOptionsVM.RepOpt.ProjectName,
                        repOptionsVM.RepOpt.CsrName,
                        xml,
                        ref outputPath,
                        ref errorMsg,
                        ref gstReturnErrorFound,
                        isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                string filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("GST Refund Statement-1A eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("GST Refund Statement-1A eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("GST Refund Statement-1A eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating GST Refund Statement-1A eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Start();
        }
        
        /// <summary>
        /// Show format selection dialog for S01A with JSON, Govt Template, Plain Excel options
        /// In release mode, Govt. Template is not available
        /// </summary>
        private static int ShowS01AFormatSelectionDialog(string caption)
        {
            // The dialog ID 3785 matches the S01A RepID.
            var options = new List<string>();
            if (GlobalVars.DEBUG_MODE)
            {
                options.Add("JSON");
                options.Add("As per Govt. Template");
                options.Add("Plain Excel");
            }
            else
            {
                options.Add("JSON");
                options.Add("Plain Excel");
            }
            return PopupService.Instance.showOptionsGST(3785, "Report to be generated for", options, caption);
        }
        #endregion

        #region Purchase Register eReturn

        /// <summary>
        /// Launch Purchase Register eReturn
        /// </summary>
        public static void LaunchPurchaseRegisterEReturn()
        {
            if (string.IsNullOrEmpty(CompSettings.GSTNo))
            {
                PopupService.Instance.ShowWarning("Purchase Register eReturn", 
                    "GSTIN is not configured for this company.\n\nPlease configure GSTIN in Company Settings.");
                return;
            }
            
            try
            {
                RepOptionsDTO repOpt;
                int btnType;
                List<int> options;
                bool canProceedWith;
                
                // Each pass rebuilds the DTO. In release the format is fixed to Plain Excel
                // without a dialog; only debug builds ask.
                do
                {
                    repOpt = new RepOptionsDTO();
                    CommonFnc.initRepOptFields(repOpt);
                    
                    repOpt.ProjectName = "BMBS1";
                    repOpt.CsrName = "CSR_GSTPurchaseRegister";
                    repOpt.RepID = 3871;
                    repOpt.Caption = "Purchase Register (For offline Reconciliation) eReturn";
                    repOpt.RepTitle = repOpt.Caption;
                    repOpt.SmallFont = true;
                    repOpt.ShowGSTeReturnMsg = true;
                    repOpt.ShowOnLV = false;
                    repOpt.lvwAllowSorting = false;
                    repOpt.UsedForScrRepOnly = false;
                    
                    // Show format selection dialog
                    if (GlobalVars.DEBUG_MODE)
                    {
                        btnType = ShowPurchaseRegisterFormatSelectionDialog(repOpt.RepTitle);
                    }
                    else
                    {
                        // With button 2 forced in release, a cancel result of 0 cannot occur
                        // there.
                        btnType = 2; // Plain Excel
                    }

                    if (btnType == 0) return; // Cancel
                    
                    // Configure report options
                    options = new List<int>();
                    options.Add((int)Enums.RepOptions.UseStringDates);
                    
                    options.Add((int)Enums.RepOptions.StartDate);
                    options.Add((int)Enums.RepOptions.EndDate);
                    DateTime dt = CommonFnc.getLastVchDate();
                    repOpt.StartDate = new DateTime(dt.Year, dt.Month, 1);
                    repOpt.EndDate = dt;
                    
                    options.Add((int)Enums.RepOptions.VchPurcBillDateChs);
                    // This launcher, unlike the others, also gives the voucher/bill-date option
                    // its label.
                    repOpt.strVchPurcBillDateChs = "Pick Vouchers on the basis of Voucher Date/Purchase Bill Date";
                    repOpt.VchPurcBillDateChs = "V";
                    repOpt.Bool1 = true;
                    
                    options.Add((int)Enums.RepOptions.SpecialCharacter);
                    repOpt.SpecialCharacter = "~`!@#$%^&*(){}[]\\:;',?<>\"_+=.";
                    
                    repOpt.UnloadScreenAfterPrinting = true;
                    repOpt.UseEReturn = true;
                    
                    // Validate based on selection
                    canProceedWith = true;
                    string errorMsg = "";
                    // Button 1 is the template only in debug. Button 2 is Plain Excel in both
                    // builds, and a refusal there returns.
                    if (btnType == 1 && GlobalVars.DEBUG_MODE) // As per Govt. Template
                    {
                        repOpt.Int1 = 1;
                    }
                    else if (btnType == 2) // Plain Excel
                    {
                        if (!CheckIfAppDetailsValid(out errorMsg))
                        {
                            canProceedWith = false;
                            if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("Can't Proceed !", errorMsg);
                            }
                            return;
                        }
                        else
                        {
                            repOpt.Int1 = 2;
                        }
                    }
                    
                } while (!canProceedWith);
                
                // CustomAction type 125 is set after the loop, on the accepted DTO only.
                repOpt.CustomAction = true;
                repOpt.CustomActionType = 125;

                if (repOpt.Int1 == 1) // Govt Template - need template path
                {
                    options.Add((int)Enums.RepOptions.TemplateFilePath);
                    repOpt.strTemplateFilePath = "eReturn Template File Path";
                    repOpt.TemplateFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Templates");
                }
                
                options.Add((int)Enums.RepOptions.FilePath1);
                repOpt.strFilePath1 = "eReturn File Path";
                
                string tempExportPath;
                repOpt.FilePath1 = GSTFunc.GetAppPathForExport(out tempExportPath);
                
                if (!string.IsNullOrEmpty(tempExportPath))
                {
                    PopupService.Instance.ShowWarning("Export Path", tempExportPath);
                }
                
                if (string.IsNullOrEmpty(repOpt.FilePath1))
                {
                    repOpt.FilePath1 = System.AppDomain.CurrentDomain.BaseDirectory;
                }
                
                // Launch Purchase Register report
                repOpt.DoNotLoadSavedRepopt = false;
                ShowPurchaseRegisterReport(repOpt, options);
            }
            catch (Exception ex)
            {
                PopupService.Instance.ShowError("Error", $"Error launching Purchase Register eReturn:\n\n{ex.Message}");
            }
        }

        /// <summary>
        /// Builds the Purchase Register page. Unlike the other launchers, Modify (false) only
        /// returns here, and nothing is relaunched. Confirm processes repOptionsVM.RepOpt, the view
        /// model's DTO.
        /// </summary>
        private static void ShowPurchaseRegisterReport(
            RepOptionsDTO repOpt, List<int> options)
        {
            var repOptionsVM = new RepOptionsViewModel();
            repOptionsVM.showFormScrRep(options, repOpt, repOpt.RepID);
            repOptionsVM.ExternalDataLoading = true; // Show loader while data preparation

            frmRepOptionsPage page = null;
            page = new frmRepOptionsPage(repOptionsVM, (result) =>
            {
                if (!result)
                {
                    return;
                }

                ProcessPurchaseRegisterEReturn(repOptionsVM.RepOpt,
                    repOptionsVM);
            });

            NavigationService.Instance.NavigateTo(page);
        }
        
        /// <summary>
        /// Process Purchase Register e-Return
        /// </summary>
        private static void ProcessPurchaseRegisterEReturn(RepOptionsDTO repOpt, RepOptionsViewModel repOptionsVM)
        {
            // The same folder rule as everywhere else: it must be an existing directory, or
            // processing ends with OnProcessingComplete.
            if (!ValidateExportFilePath(repOpt.FilePath1, "Purchase Register eReturn"))
            {
                repOptionsVM.OnProcessingComplete?.Invoke();
                return;
            }
            
            PopupService.Instance.ShowBusyOverlay("Please wait while it is being processed...", "");
            
            var workerThread = new Thread(() =>
            {
                try
                {
                    // The DTO serialised here is the view model's, as passed in by
                    // ShowPurchaseRegisterReport.
                    string xml = Controller.XMLMappers.DtoToXML.ConvertRepOptionsDtoToXml(repOpt);
                    
                    string outputPath = "";
                    string errorMsg = "";
                    bool gstReturnErrorFound = false;
                    bool isDirectPrint = false;

                    dynamic bizMgr = Controller.BusyObjects.BusyObj.fi1;
                    
                    bizMgr.ProcessGSTeReturn4SyteRia(
                        repOpt.ProjectName, repOpt.CsrName, xml, 
                        ref outputPath, ref errorMsg, ref gstReturnErrorFound, isDirectPrint);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        
                        if (!string.IsNullOrEmpty(outputPath))
                        {
                            if (outputPath.IndexOf("successfully", StringComparison.OrdinalIgnoreCase) >= 0 || File.Exists(outputPath))
                            {
                                PopupService.Instance.ShowMessageWithResultSync(MessageBoxType.Success, "Success", outputPath, "OK", "", false);
                                
                                var filePath = ReportLauncher.TryExtractFilePathFromMessage(outputPath);
                                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                                {
                                    if (PopupService.Instance.AskYesNo("Do you want to open the file location?", "Open Location"))
                                    {
                                        System.Diagnostics.Process.Start("explorer.exe", $"/select,\"{filePath}\"");
                                    }
                                }
                            }
                            else if (!string.IsNullOrEmpty(errorMsg))
                            {
                                PopupService.Instance.ShowWarning("Purchase Register eReturn", errorMsg);
                            }
                            else
                            {
                                PopupService.Instance.ShowWarning("Purchase Register eReturn", outputPath);
                            }
                        }
                        else if (!string.IsNullOrEmpty(errorMsg))
                        {
                            PopupService.Instance.ShowWarning("Purchase Register eReturn", errorMsg);
                        }
                        
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
                catch (Exception ex)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        PopupService.Instance.HideBusyOverlay();
                        PopupService.Instance.ShowError("Error", $"Error generating Purchase Register eReturn:\n\n{ex.Message}");
                        repOptionsVM.OnProcessingComplete?.Invoke();
                    });
                }
            });
            
            workerThread.SetApartmentState(ApartmentState.STA);
            workerThread.Start();
        }
        
        /// <summary>
        /// Show format selection dialog for Purchase Register with Govt Template or Plain Excel options
        /// </summary>
        private static int ShowPurchaseRegisterFormatSelectionDialog(string caption)
        {
            // Both entries are listed with no build split, but LaunchPurchaseRegisterEReturn calls
            // this only in debug. ID 3871 is the Purchase Register RepID, and the prompt reads
            // "Report to be shown for".
            var options = new List<string>
            {
                "As per Govt. Template",
                "Plain Excel"
            };
            return PopupService.Instance.showOptionsGST(3871, "Report to be shown for", options, caption);
        }
        #endregion
    }
}
