using Controller.Constants;

namespace Presentation.ViewModels.Reports
{
    /// <summary>
    /// The engine's codes under the names the report option screen uses (DataBaseDescriptor.X.Y).
    /// Each value is taken from the Controller constants it stands
    /// for (VoucherConstants, MasterConstants, the H1_ help record types, the RepIDs print ids and
    /// the stock valuation codes of CommonFnc.stockValInt2Str), so lists built from these codes
    /// match what the rest of the program stores. Only the members the screen uses are listed.
    /// </summary>
    public static class DataBaseDescriptor
    {
        /// <summary>Voucher types; the option screen names returns "notes" and the notes without items "_AC".</summary>
        public static class VchType
        {
            public const int ALL = 0;
            public const int PURCHASE = VoucherConstants.PURCHASE;
            public const int CR_NOTE = VoucherConstants.SALE_RETURN;          // "Sales Return (Cr. Note)"
            public const int MATERIAL_RCVD_FROM_PARTY = VoucherConstants.MATERIAL_RECEIPT;
            public const int STK_TRANSFER = VoucherConstants.STOCK_TRANSFER;
            public const int PRODUCTION = VoucherConstants.PRODUCTION;
            public const int UNASSEMBLE = VoucherConstants.UNASSEMBLE;
            public const int STK_JRNL_V = VoucherConstants.STOCK_JOURNAL;
            public const int SALE = VoucherConstants.SALE;
            public const int DR_NOTE = VoucherConstants.PURCHASE_RETURN;      // "Purchase Return (Dr. Note)"
            public const int MATERIAL_ISSUE_TO_PARTY = VoucherConstants.MATERIAL_ISSUE;
            public const int SA_ORDER = VoucherConstants.SALE_ORDER;
            public const int PU_ORDER = VoucherConstants.PURCHASE_ORDER;
            public const int RCPT = VoucherConstants.RECEIPT;
            public const int CONTRA = VoucherConstants.CONTRA;
            public const int JRNL_V = VoucherConstants.JOURNAL;
            public const int DR_NOTE_AC = VoucherConstants.DR_NOTE;           // "Dr. Note (w/o Items)"
            public const int CR_NOTE_AC = VoucherConstants.CR_NOTE;           // "Cr. Note (w/o Items)"
            public const int PYMT = VoucherConstants.PAYMENT;
            public const int SA_QUOTATION = VoucherConstants.SALE_QUOTATION;
            public const int PU_QUOTATION = VoucherConstants.PURCHASE_QUOTATION;
        }

        /// <summary>Document kinds whose print formats are listed (the RepIDs print ids).</summary>
        public static class DocType
        {
            public const int Sale = RepIDs.PRID_SALE_INVOICE;
            public const int Purchase = RepIDs.PRID_PURCHASE_INVOICE;
            public const int Receipt = RepIDs.PRID_RECEIPT;
            public const int DrNoteAc = RepIDs.PRID_DR_NOTE;
            public const int CrNoteAc = RepIDs.PRID_CR_NOTE;
            public const int MIssueParty = RepIDs.PRID_MI_MEMO;
            public const int PurOrder = RepIDs.PRID_PURCHASE_ORDER;
            public const int SaleOrder = RepIDs.PRID_SALES_ORDER;
            public const int CrNote = RepIDs.PRID_SALERET_INVOICE;
            public const int DrNote = RepIDs.PRID_PURCRET_INVOICE;
            public const int MRcvdParty = RepIDs.PRID_MR_MEMO;
            public const int Payment = RepIDs.PRID_PAYMENT;
            public const int StkTransfer = RepIDs.PRID_ST_MEMO;
            public const int SaleQuot = RepIDs.PRID_SALE_QUOTATION;
            public const int PurQuot = RepIDs.PRID_PURCHASE_QUOTATION;
            public const int Journal = RepIDs.PRID_FAVCH_JOURNAL;
            public const int Contra = RepIDs.PRID_FAVCH_CONTRA;
        }

        /// <summary>Master types (MasterConstants).</summary>
        public static class MasterType
        {
            public const int Group = MasterConstants.AGRP_MAST;
            public const int Account = MasterConstants.ACC_MAST;
            public const int CCGRP = MasterConstants.CCGRP_MAST;
            public const int CC = MasterConstants.CC_MAST;
            public const int ItemGroup = MasterConstants.IGRP_MAST;
            public const int Item = MasterConstants.ITEM_MAST;
            public const int ItemWarehouseGroup = MasterConstants.MCGRP_MAST;
            public const int ItemWarehouse = MasterConstants.MC_MAST;
            public const int Category = MasterConstants.ST_MAST;              // sale/purchase type ("PopulateCombobox 13/152")
            public const int Scheme = MasterConstants.SCHEME_MAST;
            public const int REF_GROUP = MasterConstants.BILL_REFGRP_MAST;
            public const int MasterCategory = MasterConstants.ITEM_CATEGORY_MAST; // "Popup(69)"
            public const int AccRef = MasterConstants.ACC_CATEGORY_MAST;          // "Popup(70)"
        }

        /// <summary>Record types of the master browse (the H1_ help codes).</summary>
        public static class SQLRecType
        {
            public const int ItemRecType = MasterConstants.H1_ITEM;
            public const int ItemGroupRecType = MasterConstants.H1_IGRP;
            public const int CCRecType = MasterConstants.H1_CC;
            public const int CCGRPRecType = MasterConstants.H1_CCGRP;
            public const int ItemWarehouseRecType = MasterConstants.H1_MC;
            public const int ItemWarehouseGroupRecType = MasterConstants.H1_MCGRP;
            public const int SchemeRecType = MasterConstants.H1_SCHEME;
            public const int StCatRecType = 152;                               // "PopulateCombobox 13/152"
        }

        /// <summary>Interest calculation, in the order the option lists them.</summary>
        public static class InterestCalType
        {
            public const int Flat = 1;
            public const int DaySlab = 2;
            public const int AmtSlab = 3;
        }

        /// <summary>Item cost price basis (CommonFnc.stockValInt2Str codes).</summary>
        public static class SVMType
        {
            public const int AvgPrice = 1;
            public const int FIFO = 3;
            public const int MRP = 5;
            public const int FIFOAddExp = 8;
            public const int SaleRate = 9;
            public const int FIFOSale = 10;
        }
    }
}
