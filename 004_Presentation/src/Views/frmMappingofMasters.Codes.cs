using Controller.Constants;

namespace Presentation.Views
{
    // Record types (the master list's H1_ help codes, MasterConstants) that getRecTypeConstant gives the
    // "Mapped with" column for each master type it maps.
    public partial class frmMappingofMasters
    {
        private enum RecType
        {
            regularmaster = MasterConstants.H1_ACC,
            dutyhead = MasterConstants.H1_DUTIES_TAXES,
            inventorymaster = MasterConstants.H1_ITEM,
            inventorygroup = MasterConstants.H1_IGRP,
            charges = MasterConstants.H1_BS
        }
    }
}
