// Code tables the TDS reversal screen names. Reference methods are those of
// Controller.Constants.VoucherConstants (new reference 1, adjustment of an old one 2; 0 is a blank row, as
// frmTDSNewRef clears it); the amount kinds are the round-off factors of TDSService.getTDSAmtRoundedOff (TDS 1,
// surcharge 2, cess 3, SHE cess 4); the masters are the TDS category and account masters of MasterConstants. An
// account's tax type 1 is the TDS liability account (as the double entry voucher reads it); the surcharge and cess
// deduction accounts have no tax type code in this tree, so their values are no account's.
using Controller.Constants;

namespace Presentation.ViewModels
{
    public partial class frmTDSReversalViewModel
    {
        private enum TDSRefMethod
        {
            tdsNone = 0,
            tdsNew = VoucherConstants.METHOD_NEWREF,
            tdsOld = VoucherConstants.METHOD_ADJUSTMENT,
        }

        private enum TDSAmountType
        {
            tdsateTDSAmt = 1,
            tdsateSurchargeAmt = 2,
            tdsateCessAmt = 3,
            tdsateSHECessAmt = 4,
        }

        private enum TDSTaxType
        {
            ttTDSLiability = MasterConstants.TAX_TYPE_TDS,
            nttDeductSurcharge = -1,
            nttDeductECess = -2,
            nttDeductSHECess = -3,
        }

        private enum Tables
        {
            tmpAC = MasterConstants.ACC_MAST,
            tmpTDS = MasterConstants.TDS_MAST,
        }
    }
}
