namespace Infrastructure.Repositories.EF;

/// <summary>
/// The bar code design the design screen (frmDND) keeps: one Config row, RECTYPE_BARCODE_DESIGN, Code 0, the
/// screen's values and its added controls as JSON.
/// </summary>
public partial class PrintRepository
{
    public const short RECTYPE_BARCODE_DESIGN = 301;

    public string getBarcodeDesignJson() => config(RECTYPE_BARCODE_DESIGN, 0)?.Value;

    public void saveBarcodeDesignJson(string json) => upsert(RECTYPE_BARCODE_DESIGN, 0, json);
}
