/*
 * Handles the GST return actions of the main window's report grid and opens many setup and master
 * screens. GSTR-2B generation works in steps: it checks GST service authorization and asks for
 * confirmation, derives a return-period date from the grid's report options, hands that date, the
 * company GST number and popup callbacks to GSTFunc, and then reloads the grid. IMS status
 * updating runs the focused and selected rows through several checks and maps each grid row to its
 * OnEnterData entry by the row's position in FullData. It then builds a tagging DTO for the
 * tagging form and, when that form saves, writes the returned statuses back into FullData and
 * OnEnterData. Most remaining methods construct a view and pass it to
 * navigationService.NavigateTo.
 */
using Controller;
using Controller.Constants;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Interfaces.Reports;
using Controller.Registry;
using Controller.Services;
using Controller.Reports;
using Controller.DTOs;
using Domain.Enums;
using Presentation.Services;
using Presentation.Views.Reports;
using Presentation.ViewModels.Reports;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ReportClass = Controller.Reports.ReportClass;

namespace Presentation.ViewModels;

/// <summary>
/// Main application ViewModel - handles navigation and global state
/// </summary>
public partial class MainWindowViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Returns the save title for a record-type code; any code not listed, including zero or a
    /// negative value, falls through to the GSTR-1 title, so a new return type needs its own case
    /// here or it will be labelled GSTR-1.
    /// </summary>
    private string getGSTR2ATitleString(int recType)
    {
        switch (recType)
        {
            case 135:
                {
                    return "Save GSTR-2A Data";
                }
            case 138:
                {
                    return "Save GSTR-3B Data";
                }
            case 143:
                {
                    return "Save GSTR-2B Data";
                }
            case 144:
                {
                    return "Save GSTR-4A Data";
                }
            case 175:
                {
                    return "Save GSTR-9 Table8A Data";
                }
            case 176:
                {
                    return "Save IMS Data";
                }
            case 180:
                {
                    return "Save GSTR-1A Data";
                }
            case 186:
                {
                    return "Save GSTR-4 Annual Data";
                }
            case 191:
                {
                    return "Save TDS & TCS Credit Received Data";
                }
            case 192:
                {
                    return "Save GSTR-9 Data";
                }
            default:
                {
                    return "Save GSTR-1 Data";
                }
        }
    }
    /// <summary>
    /// Entry point for the generate GSTR-2B action: nothing else runs unless GST service
    /// authorization succeeds and the user confirms, and any exception raised in these steps is
    /// caught and shown as an error popup.
    /// </summary>
    private async void executeGenerateGSTR2B(ReportGridViewModel reportGridVM)
    {
        try
        {
            var gwsService = new GWSService();
            // Item1 of the returned tuple is the authorization flag, and Item2 is the text shown
            // when it fails.
            var authResult = gwsService.AuthorizeToUseGSTService();

            if (!authResult.Item1)
            {
                PopupService.Instance.ShowError("Can't Proceed!", authResult.Item2);
                return;
            }

            // AskYesNo takes the message first and the title second; the callbacks passed on by
            // generateGSTR2B swap their arguments to match this order.
            if (PopupService.Instance.AskYesNo("Do you want to Generate GSTR-2B ?", "Generate GSTR-2B!!"))
            {
                // Without report options, the current date stands as the return period.
                var retPrdDate = DateTime.Now;
                var repOptions = reportGridVM?.RepOptionsVM?.RepOpt;
                if (repOptions != null)
                {
                    // Example: in financial-month mode with FinMonthNo 4, the date becomes the
                    // last date of that financial month, as given by CommonFnc.GetMonthLastDate.
                    if (repOptions.ReportDateMode == ReportDateMask.FinancialMonth)
                    {
                        retPrdDate = CommonFnc.GetMonthLastDate(repOptions.FinMonthNo);
                    }
                    else if (repOptions.ReportDateMode == ReportDateMask.Quarter)
                    {
                        // In quarter mode, the quarter end for CompSettings.CurFY is computed and
                        // also stored back into repOptions.EndDate, so the grid's options carry
                        // that end date afterwards.
                        CommonFnc.GetQuarterStartDateEndDate(repOptions.QuarterNo, CompSettings.CurFY, out _, out DateTime qEnd);
                        repOptions.EndDate = qEnd;
                        retPrdDate = repOptions.EndDate;
                    }
                    else
                    {
                        // Any other date mode uses the end date already in the options.
                        retPrdDate = repOptions.EndDate;
                    }
                }

                // Awaiting here keeps any error raised before the first await inside this try
                // block.
                await generateGSTR2B(retPrdDate,reportGridVM);
            } 
            
        }
        catch (Exception ex)
        {
            PopupService.Instance.ShowError("Generate GSTR-2B Error", $"Error: {ex.Message}");
        }
    }
    /// <summary>
    /// Runs the GSTR-2B status flow in GSTFunc with the company GST number (an empty string when
    /// none is set) and the GST repository. It supplies UI callbacks so GSTFunc can ask, inform,
    /// prompt for an OTP and open the VAT/GST creation page. Afterwards the grid is reloaded with
    /// its current options.
    /// </summary>
    private async Task generateGSTR2B(DateTime retPrdDate,ReportGridViewModel reportGridVM)
    {
        try
        {
            var GSTRepo = ServiceRegistry.Resolve<IGSTRepository>();
            string gstNo = CompSettings.GSTNo ?? "";
            var gstFunc = new GSTFunc();
            // The OTP callback forwards the record type that GSTFunc supplies, with false as the
            // second argument to GetGSTR2AOTP.
            await gstFunc.getGSTR2BStatus(retPrdDate, gstNo,GSTRepo,
                (title, message) => PopupService.Instance.AskYesNo(message, title),
                (title, message) => PopupService.Instance.ShowInfo(title, message),
                recType => PopupService.Instance.GetGSTR2AOTP(recType, false),
                () => openCreateVATGSTPage());

            // Refresh report grid after GSTR-2B generation
            if (reportGridVM?.RepOptionsVM != null)
            {
                // Reloads through the same options view model, so the refreshed grid keeps the
                // options the user chose.
                reportGridVM.LoadDataAsync(reportGridVM.RepOptionsVM);
            }
        }
        catch (Exception ex)
        {
            // Errors here are reported under their own title and do not reach the handler in
            // executeGenerateGSTR2B.
            PopupService.Instance.ShowError("GSTR-2B Generation Error", $"Error generating GSTR-2B: {ex.Message}");
        }
    }
    /// <summary>
    /// Opens the IMS tagging form for the selected rows after a chain of checks, each of which can
    /// end the action with or without a message. The focused row is checked first, then the whole
    /// multi-selection. Only rows with Int1 of 2 that belong to the current return period are sent
    /// to the form.
    /// </summary>
    private void executeUpdateIMSStatus(ReportGridViewModel reportGridVM)
    {
        try
        {
            // An empty or missing grid ends the action silently.
            if (reportGridVM == null || reportGridVM.RecordCount == 0)
            {
                return;
            }

            if (reportGridVM.SelectedItem == null)
            {
                PopupService.Instance.ShowInfo("IMS Status", "Please select a row to update status.");
                return;
            }

            var repOptions = reportGridVM.RepOptionsVM?.RepOpt;
            
            var gstNo = CompSettings.GSTNo;
            var GSTRepo = ServiceRegistry.Resolve<IGSTRepository>();
            // The repository must report that the last IMS action for this GST number was a
            // download; otherwise the message asks the user to download the IMS data again.
            if (!GSTRepo.chkIfIMSLastActionDownload(gstNo))
            {

                PopupService.Instance.ShowInfo("Input Status !!",
                    "The IMS status cannot be updated in the books data because the IMS data has already been uploaded to the portal. Kindly download the IMS data again.");

                return;
            }
            // The focused row's position in FullData also indexes OnEnterData, so the guard checks
            // that index against OnEnterData before it is used.
            int selectedRowIndex = this.getSelectedRowIndex(reportGridVM);
            if (selectedRowIndex < 0 || reportGridVM.OnEnterData == null || selectedRowIndex >= reportGridVM.OnEnterData.Count)
            {
                PopupService.Instance.ShowInfo("IMS Status", "Unable to get row data.");
                return;
            }

            // From here on, this entry's Int1 and Bool1 decide whether the focused row lets the
            // action continue.
            var onEnterData = reportGridVM.OnEnterData[selectedRowIndex];

            // The message treats Int1 of 1 as books data, whose status is changed only from the
            // JSON data rows.
            if (onEnterData.Int1 == 1)
            {
                PopupService.Instance.ShowInfo("Input Status !!",
                    "IMS status can't be updated on books Data. Press F4 on JSON Data to update IMS Status.");
                return;
            }

            // Int1 of 3 ends the action without any message.
            if (onEnterData.Int1 == 3)
            {
                return;
            }

            // Bool1 set on the focused row means the row belongs to the next return period, as the
            // message states.
            if (onEnterData.Bool1)
            {
                PopupService.Instance.ShowInfo("Input Status !!",
                    "IMS status can't be updated because data belongs to next return period.");
                return;
            }

            // Even when the focused row passes, any other selected row with Int1 of 2 in the next
            // return period blocks the whole update.
            if (this.anySelectedRowBelongsToNextReturnPeriod(reportGridVM))
            {
                PopupService.Instance.ShowInfo("Input Status !!",
                    "IMS status can't be updated because some entries belongs to next return period.");
                return;
            }


            // Collects only rows with Int1 of 2 and Bool1 false; an empty result ends the action
            // silently.
            var selectedIndices = getAllSelectedRowIndicesWithInt1Equals2(reportGridVM);
            if (selectedIndices == null || selectedIndices.Count == 0)
            {
                return;
            }

            // A null DTO also ends the action without a message.
            var dataDTO = prepareIMSTaggingDataForMultipleRows(reportGridVM, selectedIndices);
            if (dataDTO == null)
            {
                return;
            }

            var taggingPage = new Views.FrmIMSInvoiceTagging(dataDTO);
            // Statuses are written back only when the form reports DataSaved and returns a result;
            // closing without saving leaves the grid unchanged. The captured selectedIndices list
            // is passed to the write-back, so its order must match the order of the rows the form
            // received.
            taggingPage.FormClosed += (s, e) =>
            {
                if (taggingPage.DataSaved)
                {
                    var result = taggingPage.GetData();
                    if (result != null)
                    {
                        updateIMSCellValuesForMultipleRows(reportGridVM, selectedIndices, result);
                    }
                }
            };

            // The form is shown through the popup service and this method returns at once; the
            // write-back happens later, in the FormClosed handler.
            PopupService.Instance.Show(taggingPage);
        }
        catch (Exception ex)
        {
            PopupService.Instance.ShowError("Update IMS Status Error", $"Error: {ex.Message}");
        }
    }
    /// <summary>
    /// Returns the FullData positions of selected rows that have Int1 of 2 and Bool1 false, in
    /// SelectedItems order. Without a multi-selection it falls back to the single focused row. It
    /// returns an empty list when OnEnterData or FullData is null.
    /// </summary>
    private List<int> getAllSelectedRowIndicesWithInt1Equals2(ReportGridViewModel reportGridVM)
    {
        var selectedIndices = new List<int>();

        if (reportGridVM?.OnEnterData == null || reportGridVM.FullData == null)
        {
            return selectedIndices;
        }

        var fullData = reportGridVM.FullData;

        if (reportGridVM.SelectedItems != null && reportGridVM.SelectedItems.Count > 0)
        {
            foreach (var item in reportGridVM.SelectedItems)
            {
                if (item is DataRowView rowView)
                {
                    // Each selected DataRowView is matched by reference against FullData.Rows, so
                    // the position found is the row's place in the full data rather than in the
                    // displayed view; this costs one pass over FullData per selected item.
                    for (int i = 0; i < fullData.Rows.Count; i++)
                    {
                        // The i < OnEnterData.Count guard skips rows that have no OnEnterData
                        // entry when OnEnterData is shorter than FullData.
                        if (fullData.Rows[i] == rowView.Row && i < reportGridVM.OnEnterData.Count)
                        {
                            var onEnterData = reportGridVM.OnEnterData[i];
                            // Only add rows with Int1 == 2 and Bool1 == false (belongs to current return period)
                            if (onEnterData.Int1 == 2 && !onEnterData.Bool1)
                            {
                                selectedIndices.Add(i);
                            }
                            // The scan stops once the matching row is found, whether or not that
                            // row qualified.
                            break;
                        }
                    }
                }
            }
        }
        else
        {
            // If no multiple selection, use single selected item
            int selectedRowIndex = getSelectedRowIndex(reportGridVM);
            // This bounds check also covers the -1 returned when no row is focused.
            if (selectedRowIndex >= 0 && selectedRowIndex < reportGridVM.OnEnterData.Count)
            {
                var onEnterData = reportGridVM.OnEnterData[selectedRowIndex];
                if (onEnterData.Int1 == 2 && !onEnterData.Bool1)
                {
                    selectedIndices.Add(selectedRowIndex);
                }
            }
        }

        return selectedIndices;
    }

    /// <summary>
    /// Returns true only when some selected row has Int1 of 2 with Bool1 set; rows with other Int1
    /// values never count. Without a multi-selection the result is false, and the caller's own
    /// Bool1 check covers the focused row.
    /// </summary>
    private bool anySelectedRowBelongsToNextReturnPeriod(ReportGridViewModel reportGridVM)
    {
        if (reportGridVM?.OnEnterData == null || reportGridVM.FullData == null)
        {
            return false;
        }

        if (reportGridVM.SelectedItems == null || reportGridVM.SelectedItems.Count == 0)
        {
            return false;
        }

        var fullData = reportGridVM.FullData;
        foreach (var item in reportGridVM.SelectedItems)
        {
            if (item is DataRowView rowView)
            {
                for (int i = 0; i < fullData.Rows.Count; i++)
                {
                    // Same reference match as in getAllSelectedRowIndicesWithInt1Equals2; the
                    // Count guard keeps the index inside OnEnterData.
                    if (fullData.Rows[i] == rowView.Row && i < reportGridVM.OnEnterData.Count)
                    {
                        var onEnterData = reportGridVM.OnEnterData[i];
                        if (onEnterData.Int1 == 2 && onEnterData.Bool1)
                        {
                            return true;
                        }
                        break;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Finds the focused item's position in FullData by reference equality of its DataRow. It
    /// returns -1 when nothing is focused, when ReportData or FullData is null, when the item is
    /// not a DataRowView, or when its row is absent. Example: a row shown first in a sorted view
    /// but stored third in FullData yields 2.
    /// </summary>
    private int getSelectedRowIndex(ReportGridViewModel reportGridVM)
    {
        if (reportGridVM?.SelectedItem == null || reportGridVM.ReportData == null)
        {
            return -1;
        }

        if (reportGridVM.SelectedItem is DataRowView rowView)
        {
            var fullData = reportGridVM.FullData;
            if (fullData == null) return -1;

            for (int i = 0; i < fullData.Rows.Count; i++)
            {
                if (fullData.Rows[i] == rowView.Row)
                {
                    return i;
                }
            }
        }

        return -1;
    }

    /// <summary>
    /// Builds one tagging DTO for several rows. Dialog-wide values (default status, ITC status
    /// month, the ITC-updated flag and the voucher date) come from the first index and the report
    /// options. Each valid index appends one entry to every per-row list, so all the lists stay
    /// aligned by position. Returns null when there is nothing to tag.
    /// </summary>
    private IMSTaggingDataDTO prepareIMSTaggingDataForMultipleRows(ReportGridViewModel reportGridVM, List<int> selectedIndices)
    {
        if (reportGridVM?.OnEnterData == null || selectedIndices == null || selectedIndices.Count == 0)
        {
            return null;
        }

        var repOptions = reportGridVM.RepOptionsVM?.RepOpt;

        var dataDTO = new IMSTaggingDataDTO
        {
            RowIndices = new List<int>(),
            VoucherInfoList = new List<IMSVoucherInfoDTO>(),
            PartyInfoList = new List<IMSPartyInfoDTO>(),
            Sec17VchList = new List<int>(),
            IsPndBlkVchList = new List<string>(),
            PrevYrVchList = new List<IMSPrevYrVchDTO>()
        };

        // The guard above ensures at least one index; the first one is used directly, since the
        // caller passes positions already checked against OnEnterData.
        var firstIndex = selectedIndices[0];
        var firstOnEnterData = reportGridVM.OnEnterData[firstIndex];
        // The first row's current status in Str1 becomes the form's default, or "No Action" when
        // Str1 is null.
        dataDTO.DefaultStatusStr = firstOnEnterData.Str1 ?? "No Action";

        // Month 1 is kept when options are missing or the mode is neither financial month nor
        // quarter. Example: financial-month mode with FinMonthNo 7 gives 7, and quarter mode uses
        // the month that GSTFunc.GetFinMonthFromQuarterNo returns for the quarter number.
        var itcStatusMonth = 1;
        if (repOptions != null)
        {
            if (repOptions.ReportDateMode == ReportDateMask.FinancialMonth)
            {
                itcStatusMonth = repOptions.FinMonthNo;
            }
            else if (repOptions.ReportDateMode == ReportDateMask.Quarter)
            {
                itcStatusMonth = GSTFunc.GetFinMonthFromQuarterNo(repOptions.QuarterNo);
            }
        }

        dataDTO.ITCStatusMonth = itcStatusMonth;
        // The same Bool1 on the report options later decides, in
        // updateIMSCellValuesForMultipleRows, whether the ITC status is written back.
        dataDTO.IsITCStatusUpdated = repOptions?.Bool1 ?? false;
        dataDTO.VchDate = firstOnEnterData.Date2;

        foreach (var index in selectedIndices)
        {
            // An out-of-range index adds nothing to any list, so all lists shrink together and
            // their positions still line up.
            if (index >= 0 && index < reportGridVM.OnEnterData.Count)
            {
                var onEnterData = reportGridVM.OnEnterData[index];

                dataDTO.RowIndices.Add(onEnterData.Int1);

                dataDTO.VoucherInfoList.Add(new IMSVoucherInfoDTO
                {
                    VchCode = onEnterData.VchCode,
                    VchNum = onEnterData.Str2,
                    BusyVchNum = onEnterData.Str5,
                    VchType = onEnterData.Int3
                });

                dataDTO.PartyInfoList.Add(new IMSPartyInfoDTO
                {
                    PartyGSTIN = onEnterData.Str3,
                    Section = onEnterData.Str4
                });

                dataDTO.Sec17VchList.Add(onEnterData.Int2);
                dataDTO.IsPndBlkVchList.Add(onEnterData.Str6);

                // Str7 is split on 'ý' into the TVNum and TVDate of a previous-year entry. A value
                // with no separator, such as "T15", gives TVNum "T15" and TVDate
                // DateTime.MinValue, and a date part that fails to parse also gives
                // DateTime.MinValue.
                if (!string.IsNullOrEmpty(onEnterData.Str7))
                {
                    var parts = onEnterData.Str7.Split('ý');
                    dataDTO.PrevYrVchList.Add(new IMSPrevYrVchDTO
                    {
                        TVNum = parts.Length > 0 ? parts[0] : "",
                        TVDate = parts.Length > 1 && DateTime.TryParse(parts[1], out DateTime prevDate) ? prevDate : DateTime.MinValue
                    });
                }
                else
                {
                    // A row without Str7 still gets an empty entry, so PrevYrVchList keeps one
                    // item per row.
                    dataDTO.PrevYrVchList.Add(new IMSPrevYrVchDTO());
                }
            }
        }

        return dataDTO;
    }

    /// <summary>
    /// Single-row counterpart of prepareIMSTaggingDataForMultipleRows: it fills the same fields
    /// from one OnEnterData entry, with each list holding exactly one item. It returns null when
    /// OnEnterData is null or the index is out of range.
    /// </summary>
    private IMSTaggingDataDTO prepareIMSTaggingData(ReportGridViewModel reportGridVM, int selectedIndex)
    {
        if (reportGridVM?.OnEnterData == null || selectedIndex < 0 || selectedIndex >= reportGridVM.OnEnterData.Count)
        {
            return null;
        }

        var onEnterData = reportGridVM.OnEnterData[selectedIndex];
        var repOptions = reportGridVM.RepOptionsVM?.RepOpt;

        var dataDTO = new IMSTaggingDataDTO
        {
            DefaultStatusStr = onEnterData.Str1 ?? "No Action"
        };

        // Same month rule as the multi-row builder: 1, unless the options give a financial month
        // or a quarter.
        var itcStatusMonth = 1;
        if (repOptions != null)
        {
            if (repOptions.ReportDateMode == ReportDateMask.FinancialMonth)
            {
                itcStatusMonth = repOptions.FinMonthNo;
            }
            else if (repOptions.ReportDateMode == ReportDateMask.Quarter)
            {
                itcStatusMonth = GSTFunc.GetFinMonthFromQuarterNo(repOptions.QuarterNo);
            }
        }

        dataDTO.ITCStatusMonth = itcStatusMonth;
        dataDTO.IsITCStatusUpdated = repOptions?.Bool1 ?? false;

        dataDTO.VchDate = onEnterData.Date2;

        dataDTO.RowIndices = new List<int> { onEnterData.Int1 };

        dataDTO.VoucherInfoList = new List<IMSVoucherInfoDTO>
        {
            new IMSVoucherInfoDTO
            {
                VchCode = onEnterData.VchCode,
                VchNum = onEnterData.Str2,
                BusyVchNum = onEnterData.Str5,
                VchType = onEnterData.Int3
            }
        };

        dataDTO.PartyInfoList = new List<IMSPartyInfoDTO>
        {
            new IMSPartyInfoDTO
            {
                PartyGSTIN = onEnterData.Str3,
                Section = onEnterData.Str4
            }
        };

        dataDTO.Sec17VchList = new List<int> { onEnterData.Int2 };
        dataDTO.IsPndBlkVchList = new List<string> { onEnterData.Str6 };

        dataDTO.PrevYrVchList = new List<IMSPrevYrVchDTO>();
        // Parsing of Str7 matches the multi-row builder, and an empty Str7 still yields one blank
        // entry.
        if (!string.IsNullOrEmpty(onEnterData.Str7))
        {
            var parts = onEnterData.Str7.Split('ý');
            var prevYrVch = new IMSPrevYrVchDTO
            {
                TVNum = parts.Length > 0 ? parts[0] : "",
                TVDate = parts.Length > 1 && DateTime.TryParse(parts[1], out DateTime prevDate) ? prevDate : DateTime.MinValue
            };
            dataDTO.PrevYrVchList.Add(prevYrVch);
        }
        else
        {
            dataDTO.PrevYrVchList.Add(new IMSPrevYrVchDTO());
        }

        return dataDTO;
    }

    /// <summary>
    /// Writes the statuses returned by the tagging form into FullData and OnEnterData for each row
    /// position in rowIndices, then commits the DataTable. Nothing is written when the report
    /// options are missing.
    /// </summary>
    private void updateIMSCellValuesForMultipleRows(ReportGridViewModel reportGridVM, List<int> rowIndices, IMSTaggingResultDTO result)
    {
        if (reportGridVM?.FullData == null || rowIndices == null || rowIndices.Count == 0 || result == null)
        {
            return;
        }

        var rowResults = result.RowResults;
        var repOptions = reportGridVM.RepOptionsVM?.RepOpt;
        if (repOptions == null)
        {
            return;
        }

        // Int1 of 1 on the report options moves the IMS and ITC columns to IDs 3 and 4, and any
        // other value uses 1 and 2; findColumnNameByID then turns the IDs into column names.
        int imsCol = repOptions.Int1 == 1 ? 3 : 1;
        int itcCol = repOptions.Int1 == 1 ? 4 : 2;

        string imsColName = findColumnNameByID(reportGridVM, imsCol);
        string itcColName = findColumnNameByID(reportGridVM, itcCol);

        for (int i = 0; i < rowIndices.Count; i++)
        {
            var rowIndex = rowIndices[i];
            if (rowIndex < 0 || rowIndex >= reportGridVM.FullData.Rows.Count)
            {
                continue;
            }

            // Results are paired with rows by position first. If the row's VchCode is non-zero and
            // the positional result is missing or belongs to another voucher, the result with a
            // matching VchCode is used instead. Example: rows for vouchers 11 and 12 with results
            // ordered 12, 11 each get their own result back. When no match exists, the positional
            // result (or null) is kept.
            var rowResult = rowResults != null && i < rowResults.Count ? rowResults[i] : null;
            if (rowResults != null && reportGridVM.OnEnterData != null && rowIndex < reportGridVM.OnEnterData.Count)
            {
                var expectedVchCode = reportGridVM.OnEnterData[rowIndex].VchCode;
                if (expectedVchCode != 0 && (rowResult == null || rowResult.VchCode != expectedVchCode))
                {
                    var matched = rowResults.FirstOrDefault(r => r != null && r.VchCode == expectedVchCode);
                    if (matched != null)
                    {
                        rowResult = matched;
                    }
                }
            }

            // With no per-row result, the form-wide IMSStatusStr and ITCStatusStr are used, and a
            // null status is written as an empty cell.
            var imsStatus = rowResult != null ? rowResult.IMSStatusStr : result.IMSStatusStr;
            var itcStatus = rowResult != null ? rowResult.ITCStatusStr : result.ITCStatusStr;

            var row = reportGridVM.FullData.Rows[rowIndex];

            if (!string.IsNullOrEmpty(imsColName) && reportGridVM.FullData.Columns.Contains(imsColName))
            {
                row[imsColName] = imsStatus ?? "";
            }

            // The ITC status goes into the row above (rowIndex - 1), and only when the options'
            // Bool1 is set, so the first row of FullData never receives an ITC status.
            if (repOptions.Bool1 && rowIndex > 0 && !string.IsNullOrEmpty(itcColName))
            {
                var prevRow = reportGridVM.FullData.Rows[rowIndex - 1];
                if (reportGridVM.FullData.Columns.Contains(itcColName))
                {
                    prevRow[itcColName] = itcStatus ?? "";
                }
            }

            if (reportGridVM.OnEnterData != null && rowIndex < reportGridVM.OnEnterData.Count)
            {
                // Updating Str1 makes the next tagging form default to this row's new status.
                reportGridVM.OnEnterData[rowIndex].Str1 = imsStatus;
            }
        }

        // AcceptChanges marks the edited rows as unchanged, so the writes do not remain as pending
        // DataTable modifications.
        reportGridVM.FullData.AcceptChanges();

    }

    /// <summary>
    /// Single-row write-back that takes explicit status strings. It uses the same column choice,
    /// the same previous-row rule for the ITC status and the same Str1 update, and ends with
    /// AcceptChanges.
    /// </summary>
    private void updateIMSCellValues(ReportGridViewModel reportGridVM, int rowIndex, string imsStatusStr, string itcStatusStr)
    {
        if (reportGridVM?.FullData == null || rowIndex < 0 || rowIndex >= reportGridVM.FullData.Rows.Count)
        {
            return;
        }

        var repOptions = reportGridVM.RepOptionsVM?.RepOpt;
        if (repOptions == null)
        {
            return;
        }

        var row = reportGridVM.FullData.Rows[rowIndex];

        int imsCol = repOptions.Int1 == 1 ? 3 : 1;
        int itcCol = repOptions.Int1 == 1 ? 4 : 2;

        string imsColName = findColumnNameByID(reportGridVM, imsCol);
        string itcColName = findColumnNameByID(reportGridVM, itcCol);

        if (!string.IsNullOrEmpty(imsColName) && reportGridVM.FullData.Columns.Contains(imsColName))
        {
            row[imsColName] = imsStatusStr ?? "";
        }

        if (repOptions.Bool1 && rowIndex > 0 && !string.IsNullOrEmpty(itcColName))
        {
            var prevRow = reportGridVM.FullData.Rows[rowIndex - 1];
            if (reportGridVM.FullData.Columns.Contains(itcColName))
            {
                prevRow[itcColName] = itcStatusStr ?? "";
            }
        }

        if (reportGridVM.OnEnterData != null && rowIndex < reportGridVM.OnEnterData.Count)
        {
            reportGridVM.OnEnterData[rowIndex].Str1 = imsStatusStr;
        }

        reportGridVM.FullData.AcceptChanges();
    }

    /// <summary>
    /// Resolves a column ID to a FullData column name. A column named "Col" plus the ID wins;
    /// otherwise the ID is taken as a 1-based position in ColumnDefinitions, and that definition's
    /// name is used only if FullData has it. Example: ID 3 gives "Col3" when present, else
    /// ColumnDefinitions[2].ColumnName. A null ColumnDefinitions gives null even when a "Col"
    /// column exists, and callers skip the write on null.
    /// </summary>
    private string findColumnNameByID(ReportGridViewModel reportGridVM, int columnID)
    {
        if (reportGridVM?.ColumnDefinitions == null)
        {
            return null;
        }
        string colExpr = $"Col{columnID}";
        if (reportGridVM.FullData?.Columns.Contains(colExpr) == true)
        {
            return colExpr;
        }
        if (columnID > 0 && columnID <= reportGridVM.ColumnDefinitions.Count)
        {
            var col = reportGridVM.ColumnDefinitions[columnID - 1];
            if (reportGridVM.FullData?.Columns.Contains(col.ColumnName) == true)
            {
                return col.ColumnName;
            }
        }
        return null;
    }

    /// <summary>
    /// Shows the IMS summary form as a popup set up with the grid's report options, and does not
    /// return until the form raises RequestClose. An empty or missing grid ends the action at once.
    /// </summary>
    private void executeIMSSummary(ReportGridViewModel reportGridVM)
    {
        try
        {
            if (reportGridVM == null || reportGridVM.RecordCount == 0)
            {
                return;
            }

            var summaryPage = new Views.FrmIMSSummary();
            summaryPage.SetPopupMode();

            if (reportGridVM.RepOptionsVM?.RepOpt != null)
            {
                summaryPage.SetReportOptions(reportGridVM.RepOptionsVM.RepOpt);
            }

            bool isComplete = false;
            // The handler closes the popup first and then sets the flag that ends the wait below.
            summaryPage.RequestClose += (sender, e) =>
            {
                PopupService.Instance.Close();
                isComplete = true;
            };

            PopupService.Instance.Show(summaryPage);

            // Wait for popup to close
            while (!isComplete)
            {
                // Each pass runs an empty action at Background priority on the current dispatcher,
                // letting queued higher-priority work run while this method waits for isComplete.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Background,
                    new Action(() => { }));
            }
        }
        catch (Exception ex)
        {
            PopupService.Instance.ShowError("IMS Summary Error", $"Error: {ex.Message}");
        }
    }
    /// <summary>
    /// Asks ReportClass.ScrReps.repAccLedger for the ledger report list, the options and the scrh
    /// value. Only when it returns true is a RepOptionsViewModel primed with them and shown in an
    /// options dialog owned by the main window.
    /// </summary>
    private void openLedgerReportLegacy()
    {
        List<int> reptLst;
        RepOptionsDTO repOptionsDTO;
        int scrh;
        if (ReportClass.ScrReps.repAccLedger(out reptLst, out repOptionsDTO, out scrh, false))
        {
            RepOptionsViewModel vm = new RepOptionsViewModel();
            vm.showFormScrRep(reptLst, repOptionsDTO, scrh);
            frmRepOptionsDialog dlg = new frmRepOptionsDialog(vm, false)
            { Owner = Application.Current.MainWindow };
            // ShowDialog blocks until the dialog closes.
            dlg.ShowDialog();
        }
    }

   

    private void openLocationMaster()
    {

        MessageBox.Show("Location Master");

    }

    private void openPurchaseVoucher()
    {

        navigationService.NavigateTo(new Views.CreateInvoice(2, 1)); // 2 = Purchase, 1 = New Invoice
    }

    /// <summary>
    /// Opens the group master screen with the given master type and mode; grpName defaults to an
    /// empty string.
    /// </summary>
    private void openGroupMaster(short masterType, int mode, string grpName = "")
    {
        navigationService.NavigateTo(new Views.GroupMast(masterType, mode, grpName));

    }

    /// <summary>
    /// Opens Views.CountryMaster with the given master type, mode and master name.
    /// </summary>
    private void openShortMaster(short masterType, int mode, string mastName = "")
    {
        navigationService.NavigateTo(new Views.CountryMaster(masterType, mode, mastName));

    }

    /// <summary>
    /// Passes the master type, record type, input mode and code unchanged to FrmShortMaster.
    /// </summary>
    private void openFrmShortMaster(short masterType, int recType, int inputMode, long code)
    {
        navigationService.NavigateTo(new Views.FrmShortMaster(masterType, recType, inputMode, code));
    }

    private void openfrmBCPrintOpt()
    {
        navigationService.NavigateTo(new Views.BCPrintOpt());

    }

    private void openFrmSelectVch()
    {
        navigationService.NavigateTo(new Views.FrmSelectVch());

    }

    private void openPriceCategoryMaster()
    {
        navigationService.NavigateTo(new Views.PriceCategoryMaster());
    }
    /// <summary>
    /// The voucher type defaults to 0 when not given.
    /// </summary>
    private void openCompStdDoc2(int vchtype = 0)
    {
        navigationService.NavigateTo(new Views.FrmConfigStdDoc(vchtype));
    }
    private void openFrmEmail()
    {
        navigationService.NavigateTo(new Views.Config_Email());
    }
    private void openFrmEWayBillConfig()
    {
        navigationService.NavigateTo(new Views.frmEWayBillConfig());
    }
    private void openGspCredentials()
    {
        navigationService.NavigateTo(new Views.frmEInvEWBCred());
    }
    private void openVchMastCaptions()
    {
        navigationService.NavigateTo(new Views.Config_VchMastCaptions());
    }
    private void openDsc()
    {
        navigationService.NavigateTo(new Views.Config_DSC());
    }
    private void openConfigEventNoti()
    {
        navigationService.NavigateTo(new Views.Config_EventNoti());
    }
    /// <summary>
    /// Each configuration entry from here on opens the same ConfigSettingsPopup view, and the
    /// ConfigSettingsFormType value picks which settings it shows.
    /// </summary>
    private void openQuotationProcessing()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.QuotationProcessing));
    }
    private void openOrderProcessing()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.OrderProcessing));
    }
    private void openChallanProcessing()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.SalePurchaseChallan));
    }
    private void openMrpWiseDetails()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.MrpWiseDetails));
    }
    private void openAlternateUnitsOfItems()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.AlternateUnitOfItems));
    }
    private void openMultipleAccountAliases()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.MultipleAccountAliases));
    }
    private void openMultipleItemAliases()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.MultipleItemAliases));
    }
    private void openCostCentres()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.CostCentres));
    }
    private void openMultipleGodownInventory()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.MultipleGodownInventory));
    }
    private void openFreeQuantInVoucher()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.FreeQuantityInVoucher));
    }
    private void openCalcItemSalePrice()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.CalculateItemSalePrice));
    }
    private void openUpdItemSalePrice()
    {
        // Updating item sale price opens the UpdateItemPriceFromVoucher form type.
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.UpdateItemPriceFromVoucher));
    }
    private void openAccountingInPureInvVouchers()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.AccountingInPureInvVouchers));
    }
    /// <summary>
    /// Bill-by-bill opens the BillReferenceGroup form type.
    /// </summary>
    private void openBillByBill()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.BillReferenceGroup));
    }
    private void openPriceChangeConfig()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.PriceChangeConfig));
    }
    private void openPrintingOfDocuments()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.PrintingOfDocuments));
    }
    private void openShowLastTransactions()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.ShowLastTransactions));
    }
    private void openfrmEmail()
    {
        navigationService.NavigateTo(new Views.frmEmail());
    }
    private void openfrmEWayBillConfig()
    {
        navigationService.NavigateTo(new Views.frmEWayBillConfig());
    }
    private void openGSPCredentials()
    {
        navigationService.NavigateTo(new Views.frmEInvEWBCred());
    }
    private void openDSC()
    {
        navigationService.NavigateTo(new Views.Config_DSC());
    }
    private void OpenPriceCategoryMaster()
    {
        
        navigationService.NavigateTo(new Views.PriceCategoryMaster());
    }

    private void OpenCheckList()
    {
        navigationService.NavigateTo(new Views.frmCheckList());
    }
    /// <summary>
    /// The voucher type defaults to 0, as in openCompStdDoc2.
    /// </summary>
    private void OpenCompStdDoc2(int vchtype = 0)
    {
        navigationService.NavigateTo(new Views.FrmConfigStdDoc(vchtype));
    }
    private void OpenfrmEmail()
    {
        navigationService.NavigateTo(new Views.frmEmail());
    }
    private void OpenfrmEWayBillConfig()
    {
        navigationService.NavigateTo(new Views.frmEWayBillConfig());
    }
    private void OpenGSPCredentials()
    {
        navigationService.NavigateTo(new Views.frmEInvEWBCred());
    }
    private void OpenVchMastCaptions()
    {
        navigationService.NavigateTo(new Views.Config_VchMastCaptions());
    }
    private void OpenDSC()
    {
        navigationService.NavigateTo(new Views.Config_DSC());
    }
    private void OpenConfigEventNoti()
    {
        navigationService.NavigateTo(new Views.Config_EventNoti());
    }

    private void OpenCheckInvoiceIn2A()
    {
        navigationService.NavigateTo(new Views.frmCheckInvoiceIn2A());
    }

    private void OpenImportItemSerialNoOpRef()
    {
        navigationService.NavigateTo(new Views.frmImportItemSerialNoOpRef());
    }

    private void OpenImportMRPWiseOpStock()
    {
        navigationService.NavigateTo(new Views.frmImportMRPWiseOpStock());
    }


    private void OpenRestore()
    {
        navigationService.NavigateTo(new Views.frmRestore());
    }

    private void OpenImportExcel()
    {

        navigationService.NavigateTo(new Views.frmImportExcel());

    }
    /// <summary>
    /// The export screen opens set to Excel output.
    /// </summary>
    private void OpenExportRep()
    {

        navigationService.NavigateTo(new Views.frmExportRep(ExportFileType.EXCEL));

    }
    /// <summary>
    /// Public, so code outside this view model can open the document ID screen.
    /// </summary>
    public void openDocID()
    {
        navigationService.NavigateTo(new Views.FrmDocID());
    }
    public void openZALSAZOAutoGenAlias()
    {
        navigationService.NavigateTo(new Views.FrmZALSAZOAutoGenerateAlias());
    }
    public void openSettlementConfig()
    {
        navigationService.NavigateTo(new Views.FrmSettlementConfig());
    }
    public void openGenericConfig()
    {
        navigationService.NavigateTo(new Views.Config_Generic());
    }
    public void openBCEncodeNumConfig()
    {
        navigationService.NavigateTo(new Views.FrmBCEncodeNumConfig());
    }
    private void OpenQuotationProcessing()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.QuotationProcessing));
    }
    private void OpenOrderProcessing()
    {
        navigationService.NavigateTo(new Views.ConfigSettingsPopup(ConfigSettingsFormType.OrderProcessing));
    }
}
