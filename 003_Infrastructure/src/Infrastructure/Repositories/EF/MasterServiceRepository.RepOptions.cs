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

    /// <summary>A value the caller has not filled in: its type's default, or an empty text or list.</summary>
    private static bool unset(object value)
        => value == null || value is string s && s.Length == 0 || value is System.Collections.ICollection c && c.Count == 0
            || value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType()));

    /// <summary>
    /// Loads the options saved for report repCode into options; errorMsg gives back the saved
    /// format name (the screens keep it to save it again). No saved value replaces one the caller
    /// has filled in (a period picked in the report-period popup stays the one run). Dates still unset, and report dates outside the open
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
