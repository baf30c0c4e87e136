using Controller.DTOs;

namespace Controller.Services
{
    public partial class MasterService
    {
        /// <summary>
        /// The GSTIN's details as the GST portal last gave them and this company keeps them (getGSTStatusDet), in
        /// the layout frmGSTINDet.SetData reads: S1 legal (else trade) name, S6 state, I2 registration type. False
        /// when none is kept, so the caller asks the portal.
        /// </summary>
        public bool checkGSTINStatusDetInBusyDB(string gstin, ref udtGeneral info)
        {
            if (string.IsNullOrWhiteSpace(gstin)) return false;
            GSTStatusDetDTO det = Repo.getGSTStatusDet(gstin.Trim());
            if (det == null) return false;
            if (info == null) info = new udtGeneral();
            info.S1 = !string.IsNullOrWhiteSpace(det.LegalName) ? det.LegalName : (det.TradeName ?? det.GstnName);
            info.S6 = det.GSTStateNm ?? det.ActiveGSTStateName;
            info.I2 = det.RegistrationTypeId ?? 0;
            return true;
        }
    }
}
