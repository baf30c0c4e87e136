/*
 * One OF detail entry: an OFInfo key, a line number kept as a string and an int index.
 */
namespace Controller.DTOs
{
    public partial class VchOFDetDTO
    {
        public long OFInfo { get; set; }
        public string OFLineNo { get; set; }
        public int OFIndex { get; set; }

        public int NoOfAdditionalInfoOF { get; set; }
    }
}
