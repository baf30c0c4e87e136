namespace Controller.Constants
{
    /// <summary>
    /// Master tables the main menu opens in the master listing (MainWindowViewModel: openMastListing((int)DbTables.x)).
    /// The listing takes the master kinds of MasterConstants; where a table is one of those kinds it carries that
    /// code (cost centres 4, brokers 19). The other tables (locations, banks, bank branches, transporters, lorries,
    /// bank online services, industry segments, jurisdictions, vehicles, RCM commodities, modes of payment,
    /// departments, categories, brands, external codes, lot numbers, bill-to/ship-to codes) are no master kind of this
    /// program: no listing layout, repository or table stands for them here. Their numbers lie above every master
    /// kind (1001 up), so the listing finds no rows for them instead of showing another master's rows.
    /// </summary>
    public enum DbTables
    {
        tccMast = MasterConstants.CC_MAST,
        tbrokerMast = MasterConstants.BROKER_MAST,

        tblocationMast = 1001,
        tbankMast,
        tbankbranchMast,
        transportMast,
        tblorryMast,
        tposMast,
        tindustrySegMast,
        tJurisdictionMast,
        tvehicleMast,
        tRCMMast,
        tmodeofPaymentMast,
        tdeptMast,
        tcatMast,
        tbrandMast,
        texternalcode,
        tlotnoMast,
        tacplcodeMast,
    }
}
