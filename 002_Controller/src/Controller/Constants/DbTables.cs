namespace Controller.Constants
{
    /// <summary>
    /// Master lists the main menu opens in the master listing (MainWindowViewModel: openMastListing((int)DbTables.x)).
    /// The listing takes master kinds (MasterConstants), so each member is the master kind its menu code saves under
    /// (the side bar's M10-15 entries and the create screens of the same codes); the member names are those the
    /// menu's callers use.
    /// </summary>
    public enum DbTables
    {
        tccMast = MasterConstants.BS_MAST,                  // M10-15-04 Bill Sundry
        tbrokerMast = MasterConstants.ACC_CATEGORY_MAST,    // M10-15-30 Account Category
        tblocationMast = MasterConstants.CC_MAST,           // M10-15-06 Cost Centre
        tbankMast = MasterConstants.MC_MAST,                // M10-15-16 Warehouse
        tbankbranchMast = MasterConstants.MCGRP_MAST,       // M10-15-17 Warehouse Group
        transportMast = MasterConstants.MAST_SERIES_GRP_MAST, // M10-15-15 Master Series Group
        tblorryMast = MasterConstants.BILL_REFGRP_MAST,     // M10-15-32 Reference Group
        tposMast = MasterConstants.STATE_MAST,              // M10-15-23 State
        tindustrySegMast = MasterConstants.COUNTRY_MAST,    // M10-15-08 Country
        tJurisdictionMast = MasterConstants.ITEM_CATEGORY_MAST, // M10-15-31 Item Category
        tvehicleMast = MasterConstants.DS_MAST,             // M10-15-33 Discount Structure
        tRCMMast = MasterConstants.MS_MAST,                 // M10-15-34 Markup Structure
        tmodeofPaymentMast = MasterConstants.UNIT_MAST,     // M10-15-27 Unit
        tdeptMast = MasterConstants.PT_MAST,                // M10-15-18 Purchase Type
        tcatMast = MasterConstants.ST_MAST,                 // M10-15-19 Sale Type
        tbrandMast = MasterConstants.BROKER_MAST,           // M10-15-20 Salesman
        texternalcode = MasterConstants.TAX_CATEGORY_MAST,  // M10-15-25 Tax Category
        tlotnoMast = MasterConstants.TDS_MAST,              // M10-15-26 TDS Category
        tacplcodeMast = MasterConstants.SCHEME_MAST,        // M10-15-22, M10-25-14 Scheme
    }
}
