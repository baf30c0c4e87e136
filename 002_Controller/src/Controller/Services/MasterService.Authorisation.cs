using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    // Approval (authorisation) configuration of masters / vouchers, for frmConfigAuthorisation.
    public partial class MasterService
    {
        /// <summary>The configured approval rows of one kind (authType: the screen's mode).</summary>
        public List<AuthorisationRowDTO> LoadAuthorisationData(int authType) =>
            Repo.loadAuthorisationData(authType) ?? new List<AuthorisationRowDTO>();

        /// <summary>Replaces the approval rows of one kind; false when the store refused.</summary>
        public bool SaveAuthorisationData(List<AuthorisationRowDTO> rows, int authType) =>
            Repo.saveAuthorisationData(rows ?? new List<AuthorisationRowDTO>(), authType);
    }
}
