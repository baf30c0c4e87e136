/*
 * Declares validation checks for a master's name and alias and for email, mobile, PAN and GSTIN
 * strings; each returns a bool and gives its error text through an out parameter.
 */
using Controller.Services;

namespace Controller.Interfaces
{
    public interface IMasterValidatorService
    {
        bool validateMasterName(int mastType, string name, string alias, int existingMastCode,
            long ignoreAliasCode, out string errorMsg, string caption = "Name");

        bool validateEmail(string email, out string errorMsg);
        bool validateMobile(string mobile, out string errorMsg);
        bool validatePan(string pan, out string errorMsg);
        bool validateGstin(string gstin, out string errorMsg);
    }
}
