/*
 * Holds one entry of three ids: an int _fldId and the longs _mastId and _folioId.
 */
namespace Controller.DTOs
{
    public partial class XmlMastDetDTO
    {
        private int _fldId;
        private long _mastId;
        private long _folioId;
    }
}
