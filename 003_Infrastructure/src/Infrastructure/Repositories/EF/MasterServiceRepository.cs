/*
 * Stores report column widths in Help2 rows (RecordType HELP2_REPORT_COLUMN_WIDTHS, MasterType 0,
 * Code set to the report id), and declares static caches, lock objects and private row types of
 * the repository. getReportColumnWidths reads that row's Value, and saveReportColumnWidths upserts
 * the same row and commits at once.
 */
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Infrastructure.Database.DatabaseContext;
using System.Linq;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public partial class MasterServiceRepository : IMasterServiceRepository
{
    #region Private Fields
    /// <summary>
    /// Static, so these locks and dictionaries are shared by every instance in the process,
    /// whatever database context each one holds.
    /// </summary>
    private static readonly object _cacheSyncRoot = new object();
    private static readonly Dictionary<int, MasterOptDataRow> _masterOptDataRows = new();
    private static readonly Dictionary<string, int> _masterTypeToValidationNo = new();
    private static readonly Dictionary<short, List<string>> _validationSubDigits = new();
    private static readonly Dictionary<short, long> _validationProcessFlags = new();
    private static readonly object _syncRoot = new object();
    private static MaxElmtInGridDTO _maxElmtInGridDTO;
    /// <summary>
    /// The company database _maxElmtInGridDTO was read from or saved to; another company's reads it anew.
    /// </summary>
    private static IMasterDbContext _maxElmtInGridOf;

    #endregion Private Fields

    private readonly IMasterDbContext oDbcontext;

    public MasterServiceRepository(IMasterDbContext dbContext)
    {
        oDbcontext = dbContext;
    }

    /// <summary>
    /// Help2 RecordType of a report's saved column widths (Code = the report id, Value = the widths).
    /// </summary>
    public const short HELP2_REPORT_COLUMN_WIDTHS = 42;

    /// <summary>
    /// Yields an empty string when no row exists or its Value is null.
    /// </summary>
    public string getReportColumnWidths(int repID)
        => oDbcontext.Help2Set.Where(h => h.RecordType == HELP2_REPORT_COLUMN_WIDTHS && h.MasterType == 0 && h.Code == repID)
            .Select(h => h.Value).FirstOrDefault() ?? "";

    /// <summary>
    /// Looks up the same key the reader uses, so each report has at most one row written here; a
    /// null widths value is stored as "".
    /// </summary>
    public void saveReportColumnWidths(int repID, string widths)
    {
        var row = oDbcontext.Help2Set.FirstOrDefault(h => h.RecordType == HELP2_REPORT_COLUMN_WIDTHS && h.MasterType == 0 && h.Code == repID);
        if (row == null)
            oDbcontext.Help2Set.Add(new Help2Entity { RecordType = HELP2_REPORT_COLUMN_WIDTHS, MasterType = 0, Code = repID, Value = widths ?? "" });
        else
            row.Value = widths ?? "";
        oDbcontext.SaveChanges();
    }

    private sealed class MasterOptDataRow
    {
        public long MASTER_ID;
        public bool IS_LOCAL;
        public string MASTER_NAME;
        public bool IS_INACTIVE;
        public int VALIDATION_NO;
    }

    // Validation Result Class
    private class RelatedMastersResult
    {
        public string Message { get; set; }
        public short FocusIndex { get; set; }
    }

    private class AmountSummaryRow
    {
        public string Label { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double Value4 { get; set; }
        public long Count { get; set; }
    }
}
