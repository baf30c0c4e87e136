// The stock status, GST expense and invalid-tax-rate option handlers that
// frmRepOptions calls; they apply the rules that frmRepOptionsDialog applies too (RepOptionRules),
// over this view's view model (_repOptionsVM).
using Presentation.ViewModels.Reports;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions
    {
        private void handleStockStatusFormatTypeChange(int formatType) => optionRules().handleStockStatusFormatTypeChange(formatType);

        private void handleStockStatusBalanceTypeChange(int balanceType) => optionRules().handleStockStatusBalanceTypeChange(balanceType);

        private void handleStockStatusReportViewChange(int reportView) => optionRules().handleStockStatusReportViewChange(reportView);

        private void handleGSTExpenseMasterChsChange(int masterChs, RepOptionControlInfo accNameControl, RepOptionControlInfo agrpNameControl) => optionRules().handleGSTExpenseMasterChsChange(masterChs, accNameControl, agrpNameControl);

        private void handleInvalidTaxRateVchTypeChange(int vchTypeChoice, RepOptionControlInfo localeControl) => optionRules().handleInvalidTaxRateVchTypeChange(vchTypeChoice, localeControl);

        private RepOptionRules optionRules() => new RepOptionRules(_repOptionsVM, setOptionVisibility, _isInitialLoad);
    }
}
