namespace Presentation.ViewModels
{
    /// <summary>
    /// Codes the material centre screen compares with: the country numbers CompSettings.Country holds (1 India,
    /// 13 UAE, as CommonFnc's country table numbers them) and the engine's default masters a new centre starts
    /// with (account 4 the sales account, 5 the purchase account, as STPTMultiTaxAcc reads them).
    /// </summary>
    public partial class Mast_MCViewModel
    {
        private enum Countries { India = 1, UAE = 13 }
        private enum DefaultMasters { SalesAccount = 4, PurchaseAccount = 5 }
    }
}
