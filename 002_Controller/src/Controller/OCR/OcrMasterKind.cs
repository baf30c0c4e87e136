/*
 * Defines two enums: whether a master is created or mapped, and which kind of master it is.
 */
namespace Controller.OCR
{
    public enum OcrMasterAction
    {
        Create,
        Map
    }

    public enum OcrMasterKind
    {
        Unit,
        Item,
        Account,
        BillSundry,

    }
}
