using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;

namespace Controller.Services
{
    public partial class InvoiceService
    {
        /// <summary>
        /// Takes the MRP dialog's result into the row: the MRP (on the voucher's currency side) and the
        /// sale price. <paramref name="ucCalled"/> is set when the MRP changed and the row's price
        /// follows the MRP (MRP made the sale price, or the sale price kept with it), so the caller
        /// reprices the row through the unit factor.
        /// </summary>
        public void ApplyMRPChanges(ItemDetail d, ItemMRPInput mrpData, double oldMRP, string tranCurSymbol, ref bool ucCalled)
        {
            if (d == null || mrpData == null) return;
            if (CommonFnc.alternateCurrency(tranCurSymbol)) d.ItemMRPAltCur = mrpData.ItemMRP;
            else d.ItemMRP = mrpData.ItemMRP;
            if (mrpData.SalesPriceReq || !CommonFnc.IfZero(mrpData.SalePrice)) d.SalesPrice = mrpData.SalePrice;
            bool mrpChanged = !CommonFnc.IfZero(mrpData.ItemMRP - oldMRP);
            ucCalled = mrpChanged && (CompSettings.MakeMRPAsSalePrice || mrpData.SalesPriceReq);
        }

        /// <summary>GST dealer type of the party (the account master's), 0 when none.</summary>
        public int getPartyTypeOfDealerGST(long partyCode) => partyCode <= 0 ? 0 : Repo.getPartyTypeOfDealerGST(partyCode);
    }
}
