using System.Collections;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>
        /// Checks the GSTIN's form and check character (MasterValidatorService.validateGstin). A GSTIN
        /// that fails gives false with the reason in message; one that passes adds its state code (its
        /// first two digits) to stateOfSupply. The screens call it with mode 0.
        /// </summary>
        public bool CheckGSTIN(string gstin, ref string message, int mode, IList stateOfSupply)
        {
            if (!new MasterValidatorService(null).validateGstin(gstin, out string error))
            {
                message = error;
                return false;
            }
            stateOfSupply?.Add(gstin.Trim().Substring(0, 2));
            return true;
        }
    }
}
