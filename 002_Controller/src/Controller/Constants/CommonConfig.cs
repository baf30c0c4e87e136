namespace Controller.Constants
{
    public static class CommonConfig
    {
        /// <summary>
        /// What the Excel import screen imports, as the master type it takes (the menus open it with
        /// 2 for account masters and 6 for item masters).
        /// </summary>
        public enum frmImportExcelType : short
        {
            SM = 2,
            IM = 6,
        }
    }
}
