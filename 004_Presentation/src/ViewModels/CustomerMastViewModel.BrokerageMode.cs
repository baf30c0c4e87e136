// Codes of an account's brokerage mode (AccountDTO.BrokerageMode) as the account screens
// store them ("1 for Amount, 0 for Percentage", CustomerMastViewModel.DetailPopups.cs).
namespace Presentation.ViewModels
{
    internal static class BrokerageMode
    {
        internal const int Percentage = 0;
        internal const int Amount = 1;
    }
}
