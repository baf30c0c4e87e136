using System.Linq;
using Controller.Helpers;

namespace Controller.Services
{
    /// <summary>
    /// Row checks of the transporter and port lists (FrmTransporterID): a transporter needs both its name and its
    /// ID; the ID is a GSTIN or a transporter id (TRANSIN), which share the GSTIN's 15-character layout and check
    /// character; a port needs its code and address; a PIN code has six digits and does not start with 0.
    /// </summary>
    public partial class TransporterService
    {
        public bool ValidateTransporterEntry(string transporterName, string transporterID, ref string errMsg)
        {
            if (string.IsNullOrWhiteSpace(transporterName))
            {
                errMsg = "Transporter name cannot be blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(transporterID))
            {
                errMsg = "Transporter ID/GSTIN cannot be blank";
                return false;
            }
            return true;
        }

        public bool ValidateGSTIN(string transporterID, ref string errMsg)
        {
            string id = (transporterID ?? "").Trim().ToUpperInvariant();
            if (id.Length != 15)
            {
                errMsg = "Transporter ID/GSTIN must be of 15 characters";
                return false;
            }
            string msg = "";
            if (!MasterHelper.GSTINValidation4CheckSum(id, ref msg))
            {
                errMsg = string.IsNullOrWhiteSpace(msg) ? "Invalid Transporter ID/GSTIN" : msg;
                return false;
            }
            return true;
        }

        public bool ValidatePortEntry(string portCode, string address, ref string errMsg)
        {
            if (string.IsNullOrWhiteSpace(portCode))
            {
                errMsg = "Port Code cannot be blank";
                return false;
            }
            if (string.IsNullOrWhiteSpace(address))
            {
                errMsg = "Port Address cannot be blank";
                return false;
            }
            return true;
        }

        public bool ValidatePincode(string pinCode, ref string errMsg)
        {
            string pin = (pinCode ?? "").Trim();
            if (pin.Length != 6 || !pin.All(char.IsDigit) || pin[0] == '0')
            {
                errMsg = "Invalid Pin Code";
                return false;
            }
            return true;
        }
    }
}
