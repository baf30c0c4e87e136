using System;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class GSTINValidationService
    {
        /// <summary>
        /// When the GSTIN was last validated with the GST portal (its kept status's update date), with the status and
        /// registration type then given; reportedBy is 1 when the portal reported it. DateTime.MinValue (reportedBy 0)
        /// when no status is kept.
        /// </summary>
        public DateTime GetGSTInValidatedDate(string gstin, ref string status, ref int reportedBy, ref string gstinType)
        {
            GSTStatusDetDTO det = string.IsNullOrWhiteSpace(gstin) ? null : Repo.getGSTStatusDet(gstin.Trim());
            if (det == null)
            {
                reportedBy = 0;
                return DateTime.MinValue;
            }
            status = det.Status ?? det.GSTStatusNm ?? "";
            gstinType = det.RegistrationTypeName ?? "";
            reportedBy = 1;
            return det.LastUpdatedDate ?? DateTime.MinValue;
        }
    }
}
