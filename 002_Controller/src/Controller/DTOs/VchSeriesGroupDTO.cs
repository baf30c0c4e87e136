using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// Voucher Series Group DTO
    /// </summary>
    public class VchSeriesGroupDTO
    {
        /// <summary>
        /// The group id is an int, but SelectedVchSerGrp in the config DTO is a long.
        /// </summary>
        public int VchSerGrp { get; set; }

        public string VchSerGrpName { get; set; }
        /// <summary>
        /// The group's name (VchSerGrpName), as the series-group pickers read it.
        /// </summary>
        public string Name { get { return VchSerGrpName; } set { VchSerGrpName = value; } }

        public string VchSerGrpDispName { get; set; }
        /// <summary>
        /// This flag travels with the display name. Nothing in this class sets it from that name.
        /// </summary>
        public bool ValidVchSerGrpDispName { get; set; }

        public string VchPrefix { get; set; }

        public int VchStNo { get; set; }

        public int VchType { get; set; }

        /// <summary>
        /// The member series of the group may be null when none are loaded.
        /// </summary>
        public List<VchSeriesGroupDetailDTO> VchSeriesGroup { get; set; }

        public int WarehouseEntity { get; set; }

        /// <summary>
        /// Close flag
        /// </summary>
        public bool VchClose { get; set; }
        public string GovVchPre { get; set; }
        public bool Flip { get; set; }

        /// <summary>
        /// MasterDefault is an int, and its meaning is set by the code that consumes it.
        /// </summary>
        public int MasterDefault { get; set; }
    }
}
