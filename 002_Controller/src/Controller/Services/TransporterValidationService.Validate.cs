// Stand-in: a transporter ID (a GSTIN or a TRANSIN) is looked up on the GST e-way bill portal through a GST Suvidha
// Provider with the company's portal sign-in; that client is not in this tree, so the lookup reports that the portal
// is not available (no transporter details are made up). The ID's format is checked by the screen before it calls.
using Controller.DTOs;

namespace Controller.Services
{
    public partial class TransporterValidationService
    {
        /// <summary>
        /// The transporter's details from the e-way bill portal. Stand-in: not successful, with the reason in
        /// ErrorMessage (DoNotShowGWSErr: the screen shows it as the reason, not as a portal error).
        /// </summary>
        public TransporterValidationResult ValidateTransporterID(string transporterID)
        {
            return new TransporterValidationResult
            {
                Success = false,
                DoNotShowGWSErr = true,
                ErrorMessage = "Validating a Transporter ID with the e-way bill portal is not available in this build (no GST portal client).",
            };
        }
    }
}
