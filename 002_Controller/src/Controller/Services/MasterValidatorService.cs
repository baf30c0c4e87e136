using System;
using System.Text.RegularExpressions;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// Field checks of the master screens. The screens call validateMasterName as
    /// (master type, new value, value when loaded, mode 1 create / 2 modify, alias code to skip,
    /// out message, caption); names and aliases of one master type must be unique.
    /// </summary>
    public class MasterValidatorService : IMasterValidatorService
    {
        private const string GstinChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

        private IMasterServiceRepository masterServiceRepository;

        public MasterValidatorService()
        {
        }

        public MasterValidatorService(IMasterServiceRepository repository)
        {
            masterServiceRepository = repository;
        }

        private IMasterServiceRepository Repo =>
            masterServiceRepository ?? (masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>());

        public bool validateMasterName(int mastType, string name, string alias, int existingMastCode,
            long ignoreAliasCode, out string errorMsg, string caption = "Name")
        {
            errorMsg = string.Empty;
            string value = (name ?? string.Empty).Trim();
            if (value.Length == 0)
            {
                errorMsg = caption + " can not be blank.";
                return false;
            }
            // In modify mode a value left as it was loaded is the master's own.
            if (existingMastCode == 2 && string.Equals(value, (alias ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
                return true;
            if (Repo.nameOrAliasExists(mastType, value, ignoreAliasCode))
            {
                errorMsg = caption + " '" + value + "' already exists.";
                return false;
            }
            return true;
        }

        public bool validateEmail(string email, out string errorMsg)
        {
            errorMsg = string.Empty;
            if (Regex.IsMatch((email ?? string.Empty).Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return true;
            errorMsg = "Invalid E-mail address.";
            return false;
        }

        public bool validateMobile(string mobile, out string errorMsg)
        {
            errorMsg = string.Empty;
            if (Regex.IsMatch((mobile ?? string.Empty).Trim(), @"^\d{10}$")) return true;
            errorMsg = "Mobile number must have 10 digits.";
            return false;
        }

        public bool validatePan(string pan, out string errorMsg)
        {
            errorMsg = string.Empty;
            if (Regex.IsMatch((pan ?? string.Empty).Trim().ToUpperInvariant(), @"^[A-Z]{5}\d{4}[A-Z]$")) return true;
            errorMsg = "Invalid PAN.";
            return false;
        }

        /// <summary>
        /// 15 characters: state code, PAN, entity number, 'Z', and the GSTIN check character.
        /// </summary>
        public bool validateGstin(string gstin, out string errorMsg)
        {
            errorMsg = string.Empty;
            string g = (gstin ?? string.Empty).Trim().ToUpperInvariant();
            if (!Regex.IsMatch(g, @"^\d{2}[A-Z]{5}\d{4}[A-Z][0-9A-Z]Z[0-9A-Z]$"))
            {
                errorMsg = "Invalid GSTIN format.";
                return false;
            }
            int sum = 0;
            for (int i = 0; i < 14; i++)
            {
                int product = GstinChars.IndexOf(g[i]) * (i % 2 == 0 ? 1 : 2);
                sum += product / 36 + product % 36;
            }
            if (GstinChars[(36 - sum % 36) % 36] != g[14])
            {
                errorMsg = "Invalid GSTIN check digit.";
                return false;
            }
            return true;
        }
    }
}
