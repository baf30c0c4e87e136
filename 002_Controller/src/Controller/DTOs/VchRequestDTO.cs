/*
 * Request carrying company codes, VchType, subtype, AutoVoucher, an InvoiceDTO, a string VchNumber
 * and a Flag.
 */
namespace Controller.DTOs
{
    using System.Data.SqlTypes;

    public partial class VchRequestDTO
    {
        public int MyCompCode { get; set; }

        public short MyCompSubCode { get; set; }

        public int VchType { get; set; }

        public int VchSubType { get; set; }

        /// <summary>
        /// AutoVoucher is an int here but a long in most other DTOs, so values above 2,147,483,647
        /// cannot be carried.
        /// </summary>
        public int AutoVoucher { get; set; }

        public InvoiceDTO Invoice { get; set; }

        public string VchNumber { get; set; }

        public int Flag { get; set; }
    }
}
