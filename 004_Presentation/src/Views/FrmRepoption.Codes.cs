using Controller.Constants;

namespace Presentation.Views
{
    // Codes under the names the print options screen (FrmRepoption) uses;
    // each value is the one its neighbours give.

    /// <summary>Custom actions of the print options (RepoptionViewModel: 62 e-mail, 63 SMS).</summary>
    public static class CustomActionTypesEnum
    {
        public const int WhatsAppPDF = 62;
        public const int SMS = 63;
    }

    /// <summary>Document kinds of the print options (RepoptionViewModel: 50 inventory voucher).</summary>
    public static class RepoptionDocTypeEnum
    {
        public const int Inventory = 50;
    }

    /// <summary>Record types of the master pickers (the H1_ help codes of items and item groups).</summary>
    public static class Help1RecordType
    {
        public const int BarcodeMaster = MasterConstants.H1_ITEM;
        public const int GroupMaster = MasterConstants.H1_IGRP;
    }
}
