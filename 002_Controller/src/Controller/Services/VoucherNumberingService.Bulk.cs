using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// The checks and follow-up steps of saving a series' voucher numbering (VoucherNumbering, FrmVchNumConfigBulk).
    /// </summary>
    public partial class VoucherNumberingService
    {
        /// <summary>The voucher series (all types for 0), as MasterService lists them, within the user's rights when asked.</summary>
        public List<VchSeriesIDDTO> loadAllVchSeries(bool userRights, int vchType = 0) => new MasterService().loadAllVchSeries(userRights, vchType);

        /// <summary>
        /// Whether the numbering of a series may be changed: not while the series is tagged to a cloud-sync
        /// (mobile app) user, whose vouchers take their numbers from it. False with the reason.
        /// </summary>
        public bool IsVchNumConfigCanBeModified(int vchType, long vchSeriesCode, ref string errorMessage)
        {
            if (vchSeriesCode > 0 && voucherNumberingRepository.CheckCSUserTagging4SameSeries(vchSeriesCode))
            {
                errorMessage = "Numbering of this series can not be modified: the series is tagged to a Cloud Sync (mobile) user.";
                return false;
            }
            errorMessage = "";
            return true;
        }

        /// <summary>
        /// Checks a numbering before it is saved: automatic numbering needs a starting number above zero, an
        /// ending number (when given) not below it, a digit count when the length is fixed and a starting
        /// number that fits in it, and a book size when book numbers are kept. False with the reason.
        /// </summary>
        public bool CanBeSaved(VoucherNumberingDTO dto, ref string errorMessage)
        {
            errorMessage = "";
            if (dto == null || dto.NumberingType != (int)enuNumType.Automatic) return true;
            if (dto.StartingNo < 1)
                errorMessage = "Starting No. should be greater than zero.";
            else if (dto.SpecifyEndingNo && dto.EndingNo < dto.StartingNo)
                errorMessage = "Ending No. can not be less than Starting No.";
            else if (dto.FixNumLen && dto.NoOfDigits <= 0)
                errorMessage = "Specify the length of the number.";
            else if (dto.FixNumLen && dto.StartingNo.ToString().Length > dto.NoOfDigits)
                errorMessage = "Starting No. has more digits than the fixed length (" + dto.NoOfDigits + ").";
            else if (dto.MaintainBookNo && dto.BookSize <= 0)
                errorMessage = "Specify the book size.";
            return errorMessage.Length == 0;
        }

        /// <summary>
        /// After the numbering set by SetState is saved, brings the series' existing vouchers in line with it:
        /// with automatic numbering to be renumbered (RenumFlag) they are renumbered, with numbering not
        /// required their numbers are cleared; each only when vouchers exist and the user agrees.
        /// </summary>
        public void UpdateDependentVchNumTypeConfig(Func<string, string, bool> askYesNo, Action<string, string> showError, Action<string, string> showInfo)
        {
            VoucherNumberingDTO dto = currentNumbering;
            if (dto == null || dto.VSCode <= 0) return;
            try
            {
                if (!voucherNumberingRepository.checkIfAnyVchExistForSeries(dto.VSCode)) return;
                if (dto.NumberingType == (int)enuNumType.Automatic && dto.RenumFlag)
                {
                    if (askYesNo("Do you want to renumber the existing vouchers of this series?", "Renumber Vouchers"))
                    {
                        voucherNumberingRepository.renumVchNosBusy(dto.VSCode);
                        showInfo("Renumber Vouchers", "Existing vouchers of the series have been renumbered.");
                    }
                }
                else if (dto.NumberingType == (int)enuNumType.NotRequired)
                {
                    if (askYesNo("Voucher numbering is not required now. Do you want to clear the numbers of the existing vouchers of this series?", "Clear Voucher Numbers"))
                    {
                        voucherNumberingRepository.clearVchNos(dto.VSCode);
                        showInfo("Clear Voucher Numbers", "Numbers of the existing vouchers of the series have been cleared.");
                    }
                }
            }
            catch (Exception ex)
            {
                showError("Voucher Numbering", ex.Message);
            }
        }
    }
}
