/*
 * Describes one series by id, prefix and display name, with its group, start and destination
 * numbers, flip flag, adjustment flag and type. It has only plain auto-properties.
 */
namespace Controller.DTOs
{

    /// <summary>
    /// DTO to represent voucher series number
    /// </summary>
    public partial class VchSeriesIDDTO
    {
        public int VchSeriesID { get; set; }

        public string VchSeriesPrefix { get; set; }

        public string VchSeriesDisplayName { get; set; }

        public int VchSeriesG { get; set; }

        public int VchStNo { get; set; }

        public int VchDestNo { get; set; }

        public bool VchFlip { get; set; }

        public int VchAdjFlag { get; set; }

        public int VchType { get; set; }
    }
}
