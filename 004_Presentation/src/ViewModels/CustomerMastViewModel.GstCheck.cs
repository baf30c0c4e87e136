// The handler of the Check GSTIN button (CheckGSTINCommand):
// it runs the screen's own GSTIN check on the entered number.
using System.Threading.Tasks;

namespace Presentation.ViewModels
{
    partial class CustomerMastViewModel
    {
        private Task validateGstNoAsync()
        {
            if (!ValidateGSTIN())
            {
                Presentation.Services.PopupService.Instance.ShowWarning("Validation", "GSTIN is not specified.");
                return Task.CompletedTask;
            }
            runAutoGSTINValidation(Gstin_Pan);
            return Task.CompletedTask;
        }
    }
}
