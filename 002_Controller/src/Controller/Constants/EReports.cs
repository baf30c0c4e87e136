namespace Controller.Constants
{
    /// <summary>
    /// Report ids the GST return dashboard opens, named as the dashboard names them; each value is
    /// the report's id in RepIDs (the ids the report catalogue registers the screens under).
    /// </summary>
    public enum EReports
    {
        /// <summary>The GSTR-1 register of the period ("GSTR-1", M07-02-02).</summary>
        _OV_VchRegister_GSTR1 = RepIDs.RID_GSTR1_WEF_AUG2020_SUM,
        /// <summary>The IFF register of the period (M07-02-01).</summary>
        _OV_VchRegister_IFF = RepIDs.RID_GST_R1_IFF,
        /// <summary>Reconcile GSTR-1 (M07-11-01).</summary>
        _OV_GSTReturn_Reconcile = RepIDs.RID_GST_R1_RECONCILE_SAVED,
        /// <summary>The GSTR-1 summary generated on the portal.</summary>
        _OV_GSTR1 = RepIDs.RID_GST_GSTR1_GEN_SUMMARY,
        /// <summary>The GSTR-3B summary generated on the portal.</summary>
        _OV_GSTR3B = RepIDs.RID_GST_GSTR3B_GEN_SUMMARY,
        /// <summary>The portal summary compared with the books.</summary>
        _OV_GSTR1_Compare = RepIDs.RID_GSTR1_COMPARE_SUMMARY_DATA,
    }

    /// <summary>
    /// Screen types under which a screen's saved listing preferences (MastVchListingFiltersEntity.ScreenType)
    /// are kept: 1 is the master listings and 2 the voucher listings (FrmMastListingViewModel,
    /// Vch_ListingViewModel); the reports keep theirs under the next type, keyed by report id.
    /// </summary>
    public enum EObjectID
    {
        _OV_Master_Listing = 1,
        _OV_Vch_Listing = 2,
        _OV_Master_Reports = 3,
    }
}
