using Controller.DTOs;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>
        /// The additional places of business of a GSTIN as its saved portal status keeps them (GSTStatusDetDTO.GSTIN_INFO:
        /// records split by char 1, fields by char 255, address parts by char 254); "" when nothing is saved.
        /// </summary>
        public string GetAdditionalAddressFromGSTStatusDet(string gstin)
        {
            if (string.IsNullOrWhiteSpace(gstin)) return "";
            GSTStatusDetDTO det = Repo.getGSTStatusDet(gstin.Trim());
            return det?.GSTIN_INFO ?? "";
        }
    }
}
