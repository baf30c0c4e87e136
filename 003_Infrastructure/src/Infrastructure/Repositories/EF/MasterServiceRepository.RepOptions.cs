using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The options a report's option screen keeps, as RepOptValues rows of the report (ReportId = the
/// report the screen saves under; CompanyId 0, the table sitting in the company's own database and
/// having no user column): one row per option value of its RepOptionsDTO, OptionId and SequenceNo
/// its number, Caption the DTO member, OptionValue the value as JSON, Remarks the format name.
/// The report's identity, which the launcher sets from the report definition (id, report class,
/// captions, option list, the voucher type or side of reports sharing one id), is not kept.
/// </summary>
public partial class MasterServiceRepository
{
    private static readonly HashSet<string> repIdentity = new HashSet<string>
    {
        nameof(RepOptionsDTO.RepID), nameof(RepOptionsDTO.tmpOrgRepID), nameof(RepOptionsDTO.CsrName), nameof(RepOptionsDTO.ProjectName),
        nameof(RepOptionsDTO.Caption), nameof(RepOptionsDTO.RepTitle), nameof(RepOptionsDTO.RepOptions), nameof(RepOptionsDTO.ShowOnLV),
        nameof(RepOptionsDTO.lvwAllowSorting), nameof(RepOptionsDTO.UsedForScrRepOnly), nameof(RepOptionsDTO.SmallFont),
        nameof(RepOptionsDTO.RepOptSaveID), nameof(RepOptionsDTO.DoNotLoadSavedRepopt), nameof(RepOptionsDTO.ParentRepID),
        nameof(RepOptionsDTO.tmpVchType), nameof(RepOptionsDTO.tmpAmtType), nameof(RepOptionsDTO.FixFilterAmtType),
    };

    private static bool keptType(Type t)
    {
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime)) return true;
        return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && keptType(t.GetGenericArguments()[0]) && !t.GetGenericArguments()[0].IsGenericType;
    }

    private static IEnumerable<PropertyInfo> keptOptions()
        => typeof(RepOptionsDTO).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0 && !repIdentity.Contains(p.Name) && keptType(p.PropertyType));

    /// <summary>
    /// The members each option id's box on the option screen shows and sets (as
    /// RepOptionsViewModel.createControlInfo builds the box: its PropertyName, or the member its
    /// label is read from).
    /// </summary>
    private static readonly Dictionary<int, string> optionMembers = new Dictionary<int, string>
    {
        [1] = "StartDate", [2] = "EndDate", [3] = "RepDate", [4] = "AnyStartDate", [5] = "AnyEndDate", [6] = "AnyRepDate",
        [51] = "DaysInYear", [55] = "NoCopies", [56] = "GraceDays", [57] = "Int1", [58] = "Int2", [59] = "Int3",
        [61] = "BrokerageMode", [104] = "PrintNar", [105] = "PrintAF", [106] = "PrintOF", [109] = "ShowVal",
        [110] = "IncludeZero", [111] = "ItemDetails", [112] = "BatchDetails", [114] = "PrintAddress", [116] = "FullDet",
        [117] = "ShowBifurcation", [119] = "IncludeMaster1", [120] = "IncludeMaster2", [121] = "PrintMC",
        [124] = "IncludeMaster3", [125] = "IncludeMaster4", [128] = "BillDetails", [134] = "IncludeOrder", [135] = "IncludePDC",
        [137] = "ShowFreeQtyBifurcation", [139] = "PrintMobileNo", [140] = "PrintItemSerialNoDet", [141] = "ApplyFilter",
        [142] = "PrintBatchDet", [143] = "PrintParamDet", [144] = "IncludeMaster5", [145] = "IncludeMaster6",
        [147] = "ShowLastYearValues", [149] = "ApplyTaxRateFilter", [154] = "PrintBillRefNar", [156] = "ReconcileLedger",
        [160] = "ShowCompoundUnit", [161] = "UpdateStock", [163] = "ShowPackingUnit", [164] = "IncludeHSNCode",
        [165] = "ShowReportNotesInCol", [166] = "PrintPaymentQRCode", [201] = "Amt1", [202] = "Amt2", [203] = "Rate",
        [204] = "BrokerageRate", [205] = "TaxRate1", [211] = "DoubleWoZero", [251] = "MasterName1", [252] = "MasterName2",
        [253] = "MonthName", [254] = "DocFormatName", [257] = "strVchSeries", [258] = "IUT", [259] = "EntryStatus",
        [260] = "MasterName3", [261] = "MasterName4", [262] = "StartMonthName", [264] = "InterestCalType", [265] = "QuarterNo",
        [266] = "EndMonthName", [268] = "ItemInfoChoice", [269] = "AccountInfoChoice", [272] = "tmpVchType",
        [275] = "VchSeriesGrpName", [276] = "BalancingMode", [277] = "tmpGeneralList", [278] = "UserName",
        [279] = "PDCEntryType", [281] = "RefGroup", [282] = "SummaryType", [290] = "PendingDocChoice",
        [292] = "MastSeriesGrpName", [293] = "LedgerType", [294] = "BranchName", [295] = "SVMType", [297] = "BatchEntryStatus",
        [298] = "StartQuarterName", [299] = "EndQuarterName", [300] = "BatchStatusFor", [302] = "VchNo", [306] = "Text1",
        [307] = "Text2", [308] = "Text3", [317] = "FilePath1", [319] = "TemplateFilePath", [320] = "SpecialCharacter",
        [332] = "InterestType", [335] = "ReportPeriod", [336] = "tmpGeneralList1Pos", [337] = "tmpGeneralList2Pos",
        [351] = "Chs1", [400] = "Bool1", [401] = "Bool2", [402] = "Bool3", [403] = "Bool4", [404] = "Bool5", [405] = "Bool6",
        [406] = "Bool7", [407] = "Bool8", [408] = "Bool9", [409] = "Bool10", [410] = "Bool11", [411] = "Bool12",
        [412] = "Bool13", [551] = "AccRange", [553] = "ItemRange Int2 Int1", [555] = "MCRange", [557] = "CCRange",
        [559] = "AccName", [560] = "AGRPName", [561] = "ItemName", [562] = "IGRPName", [563] = "MCName MCGRPName",
        [564] = "MCGRPName", [565] = "CCName", [566] = "CCGRPName", [569] = "STName", [572] = "BrokerName",
        [583] = "strItemCategoryName", [584] = "strAccCategoryName", [610] = "ReconEntriesToBeShown",
        [612] = "RoundingOffChoice", [614] = "ExcludeStkTfrSTPT", [616] = "FormatType", [617] = "BalanceType",
        [620] = "BrokerRange", [622] = "GSTReturnCategory", [627] = "VchPurcBillDateChs", [628] = "SeparateTaxableZero",
        [658] = "AccDayBookType", [659] = "RoundOffUptoAmt", [660] = "SchemeName", [663] = "HSNCode", [665] = "PrintInstDet",
        [671] = "QuotationType", [672] = "POType", [673] = "PrimaryMasterRange", [674] = "SecondaryMasterRange",
        [675] = "ShowDeficiency", [676] = "OrderType", [677] = "ChallanType", [680] = "Int2", [681] = "Int3",
        [690] = "Int1", [691] = "Int1", [692] = "ItemRange",
        [700] = "CustomAction1Value", [701] = "CustomAction2Value", [702] = "CustomAction3Value", [703] = "CustomAction4Value"
    };

    private static readonly ILookup<string, int> memberOptions =
        optionMembers.SelectMany(o => o.Value.Split(' '), (o, member) => (member, o.Key)).ToLookup(m => m.member, m => m.Key);

    /// <summary>A value the caller has not filled in: its type's default, or an empty text or list.</summary>
    private static bool unset(object value)
        => value == null || value is string s && s.Length == 0 || value is System.Collections.ICollection c && c.Count == 0
            || value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()));

    /// <summary>
    /// Loads the options saved for report repCode into options; errorMsg gives back the saved
    /// format name (the screens keep it to save it again). A member that an option box shows comes
    /// back only when one of its options is among codes (the options asked for), and no saved value
    /// replaces one the caller has filled in. Dates still unset, and report dates outside the open
    /// financial year, get the year's: start dates its first day, the others today or, outside the
    /// year, its last day.
    /// </summary>
    public void getRepOptValues(RepOptionsDTO options, int repCode, int userCode, List<int> codes, out string errorMsg)
    {
        errorMsg = "";
        if (options == null) return;
        short rep = (short)repCode;
        var rows = oDbcontext.RepOptValuesSet.Where(r => r.ReportId == rep).ToList().OrderBy(r => r.SequenceNo).ToList();
        var props = keptOptions().ToDictionary(p => p.Name);
        foreach (var row in rows)
        {
            if (row.Caption == null || !props.TryGetValue(row.Caption, out var p)) continue;
            if (memberOptions.Contains(p.Name) && (codes == null || !memberOptions[p.Name].Any(codes.Contains))) continue;
            if (!unset(p.GetValue(options))) continue;
            try { p.SetValue(options, JsonConvert.DeserializeObject(row.OptionValue ?? "null", p.PropertyType)); }
            catch (JsonException) { }
        }
        if (rows.Count > 0) errorMsg = rows[0].Remarks ?? "";

        DateTime fyStart = CommonFnc.getFinancialYearStartDate(), fyEnd = CommonFnc.getFinancialYearEndDate();
        DateTime other = DateTime.Today >= fyStart && DateTime.Today <= fyEnd ? DateTime.Today : fyEnd;
        foreach (var (name, start, inYear) in reportDates)
        {
            var p = props[name];
            var d = (DateTime)p.GetValue(options);
            if (d == DateTime.MinValue || (inYear && (d < fyStart || d > fyEnd))) p.SetValue(options, start ? fyStart : other);
        }
    }

    /// <summary>The options' dates: whether each is a start date, and whether it must lie in the open year.</summary>
    private static readonly (string name, bool start, bool inYear)[] reportDates =
    {
        (nameof(RepOptionsDTO.StartDate), true, true), (nameof(RepOptionsDTO.EndDate), false, true), (nameof(RepOptionsDTO.RepDate), false, true),
        (nameof(RepOptionsDTO.AnyStartDate), true, false), (nameof(RepOptionsDTO.AnyEndDate), false, false), (nameof(RepOptionsDTO.AnyRepDate), false, false),
        (nameof(RepOptionsDTO.SignDate), false, false), (nameof(RepOptionsDTO.AnyStartDateCr), true, false), (nameof(RepOptionsDTO.AnyEndDateCr), false, false),
    };

    /// <summary>Keeps the options' values as the saved options of report repCode (the earlier ones go).</summary>
    public void saveRepOptionValues(RepOptionsDTO options, int repCode, int userCode, List<int> codes, string formatName = "")
    {
        if (options == null) return;
        short rep = (short)repCode;
        foreach (var old in oDbcontext.RepOptValuesSet.Where(r => r.ReportId == rep).ToList()) oDbcontext.RepOptValuesSet.Remove(old);
        oDbcontext.SaveChanges();
        short no = 0;
        foreach (var p in keptOptions())
        {
            object value = p.GetValue(options);
            if (value == null) continue;
            no++;
            oDbcontext.RepOptValuesSet.Add(new RepOptValuesEntity
            {
                ReportId = rep, OptionId = no, SequenceNo = no, Caption = p.Name, OptionValue = JsonConvert.SerializeObject(value),
                DefaultValue = "", Remarks = formatName ?? ""
            });
        }
        oDbcontext.SaveChanges();
    }
}
