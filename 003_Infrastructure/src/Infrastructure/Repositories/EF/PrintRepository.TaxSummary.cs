namespace Infrastructure.Repositories.EF;

/// <summary>
/// The tax summary print configuration (Config_GSTSum) the printed documents' tax summary follows: one Config row,
/// RECTYPE_TAX_SUMMARY, Code 0, each column's width and caption as JSON.
/// </summary>
public partial class PrintRepository
{
    public const short RECTYPE_TAX_SUMMARY = 302;

    public string getTaxSummaryConfigJson() => config(RECTYPE_TAX_SUMMARY, 0)?.Value;

    public void saveTaxSummaryConfigJson(string json) => upsert(RECTYPE_TAX_SUMMARY, 0, json);
}
