using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Code names the item master screen compares with, by the numbers the rest of the screen and the
    /// program use for the same things: master kinds (MasterConstants: 5 item group, 6 item, 8 unit,
    /// 11 material centre - the MC lookups in ItemMastViewModel.SaveProcessing/.PopupChain pass 11), serial/batch number
    /// types (1 manual, 2 automatic, as ItemMastViewModel.LoadExisting/.LoadFields/.Saving read and write them), conversion
    /// factor types (1 multiply = "Alt/Main", 2 divide = "Main/Alt", as GetCFMode and LoadItem read
    /// them), input modes (1 add, 2 modify), opening stock as the opening-balance voucher type,
    /// brokerage at item level (1, as ItemMastViewModel.SaveProcessing reads CompSettings.BrokerageLevel), master
    /// images (MasterConstants.MASTER_IMAGE, as frmUploadImages reads image type 1), batch date formats
    /// (0 full date, 1 month, 2 none: CompConfigInv), "do not maintain stock" chosen per item (0 "At
    /// Item Level": CompConfigInv), discount/markup types (1 simple, 2 compound, 3 not required:
    /// CommonFnc.InvConfig), the unit "N.A." (code 455, ItemMastViewModel.SaveProcessing), the price entry forms by
    /// voucher type (9 sale, 2 purchase, as ShowItemPricesPopupIfNeeded reads them) and tax categories
    /// (kept under their master type 25, as CreateTaxCategory saves them).
    /// </summary>
    public partial class ItemMastViewModel
    {
        private static class ADa
        {
            public enum MasterType { ItemGroup = MasterConstants.IGRP_MAST, Item = MasterConstants.ITEM_MAST, MisParty = MasterConstants.MC_MAST }
            public enum ItemSNType { Manual = 1, Automatic = 2 }
            public enum ItemBatchNoType { Manual = 1, Automatic = 2 }
            public enum CFType { Multiply = 1, Devide = 2 }
            public enum ModeType { Add = 1, Modify = 2 }
            public enum VchType { OpeningConfirmation = VoucherConstants.OP_BAL }
            public enum BatchDataEntryMode { None = 0, Multiple = 1 }
            public enum BrokerLevelType { ItemLevel = 1 }
        }

        private enum ImageFormType { ItemMaster = MasterConstants.MASTER_IMAGE }
        private enum ItemMastImageType { ITEMIMAGE = MasterConstants.MASTER_IMAGE }
        private enum UploadInputMode { New = 1, Save = 2 }
        private enum MasterScreen { ItemMaster = MasterConstants.ITEM_MAST }
        private enum DiscountMarkupType { Simple = 1, Compound = 2, ProgressiveDatewise = 3 }
        private enum ItemWiseMarkupDiscountType { SimpleDisc = 1, CompoundDiscConOneLine = 2 }
        private enum BatchDateFormat { FullDate = 0, Month = 1, None = 2 }
        private enum DontMaintainStockFilterMode { EnableForEachItem = 0, EnableForAllItems = 1, NotApplicable = 2 }
        private enum Master_NotApplicable_Codes { NotApplicable_Unit = 455 }
        private enum UOMWiseConFactorTypes { AltUnitToUnit = 1, UnitToAltUnit = 2 }
        private enum PopUpPage { ItemwisePricesEntryForPurc = VoucherConstants.PURCHASE, ItemwisePricesEntryForSale = VoucherConstants.SALE }
        private enum TaxType { SaleTax = MasterConstants.TAX_CATEGORY_MAST }
        private static class FrmMastPopup { public const int eEditMode = 2; }
    }
}
