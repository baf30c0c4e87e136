namespace Infrastructure.Repositories.EF;

/// <summary>
/// The page setup the print page-settings screens (Config_PRRep3, Config_PRRep4) keep for a report: one Config row,
/// RECTYPE_PAGE_SETUP, Code = report id, the screen's values as JSON.
/// </summary>
public partial class PrintRepository
{
    public const short RECTYPE_PAGE_SETUP = 185;

    public string getPageSetupJson(int repId) => config(RECTYPE_PAGE_SETUP, repId)?.Value;

    public void savePageSetupJson(int repId, string json) => upsert(RECTYPE_PAGE_SETUP, repId, json);
}
