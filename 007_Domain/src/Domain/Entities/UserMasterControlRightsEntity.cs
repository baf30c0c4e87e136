/*
 * Stores one master-control row for a user. It holds numbered int slots, a flag and two
 * MasterControlType settings, plus plain columns for voucher type, voucher series, master code,
 * master group code and master type. Three NotMapped aliases supply the mapper's names for Flag,
 * ControlType1 and ControlType2 without adding columns.
 */
using Domain.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class UserMasterControlRightsEntity
    {
        public int Id { get; set; }

        /// <summary>The control's slot, 1-based in the order of UserService.masterControlRows; 0 when kept without one.</summary>
        public int Number1 { get; set; }

        public int Number2 { get; set; }


        public int Number3 { get; set; }

        public int Number4 { get; set; }


        public int Number5 { get; set; }
        public bool Flag { get; set; }


        public MasterControlType ControlType1 { get; set; }

        public MasterControlType ControlType2 { get; set; }

        public int Number6 { get; set; }
        public int Number7 { get; set; }

        /// <summary>The user these controls belong to.</summary>
        public int UserId { get; set; }
        // The names MasterControlPermissionsMapper reads.
        [NotMapped] public bool applyControlsOnMaster { get => Flag; set => Flag = value; }
        [NotMapped] public MasterControlType masterAllowed { get => ControlType1; set => ControlType1 = value; }
        [NotMapped] public MasterControlType masterGroupAllowed { get => ControlType2; set => ControlType2 = value; }
        /// <summary>
        /// Unlike the aliases above, vchtype through mastertype are ordinary mapped properties with
        /// columns of their own, and the int ones start at 0.
        /// </summary>
        public int vchtype { get; set; }
        public int vchSeriesCode { get; set; }
        public int masterCode { get; set; }
        public int masterGrpCode { get; set; }
        public Domain._utils.MasterType mastertype { get; set; }
    }
}
