namespace Infrastructure.Repositories.EF;

/// <summary>
/// The header and footer settings the report header screen (frmConfigPrintReports) keeps for the formats of a
/// report: one Config row, RECTYPE_REPORT_HEADER, Code = report id, the sections' values as JSON.
/// </summary>
public partial class PrintRepository
{
    public const short RECTYPE_REPORT_HEADER = 262;

    public string getReportHeaderJson(int repId) => config(RECTYPE_REPORT_HEADER, repId)?.Value;

    public void saveReportHeaderJson(int repId, string json) => upsert(RECTYPE_REPORT_HEADER, repId, json);
}
