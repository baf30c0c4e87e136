using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        /// <summary>
        /// Pending quotation / order / challan references (recType) of the voucher's side (direction as the
        /// reference entry gives it) for its party and item, leaving out the voucher itself, up to tillDate
        /// when given (IInvoiceRepository.getPendingRefs). The reference entry passes its branch last;
        /// references are not kept per branch, so every reference is taken.
        /// </summary>
        public static List<ReferenceDTO> getPendingRefs(int recType, int direction, long mainCode, long altCode, long exclVchCode,
            DateTime? tillDate, long mcCode, long branchCode)
        {
            return ServiceRegistry.Resolve<IInvoiceRepository>().getPendingRefs(recType, direction, mainCode, altCode, exclVchCode, tillDate, mcCode, 0L)
                ?? new List<ReferenceDTO>();
        }

        /// <summary>
        /// Whether a pending challan reference may be taken into a voucher of vchType: a sale takes the sale
        /// challans, a sales return the sales return challans, a purchase the purchase challans and a purchase
        /// return the purchase return challans; other vouchers take any challan.
        /// </summary>
        public static bool ValidChallanRefData(int vchType, ReferenceDTO reference)
        {
            if (reference == null) return false;
            int refVchType = reference.NewRefVchType != 0 ? reference.NewRefVchType : reference.VchType;
            switch (vchType)
            {
                case VoucherConstants.SALE: return ifSaleChallan(refVchType, reference.TranType);
                case VoucherConstants.SALE_RETURN: return ifSRChallan(refVchType, reference.TranType);
                case VoucherConstants.PURCHASE: return ifPurcChallan(refVchType, reference.TranType);
                case VoucherConstants.PURCHASE_RETURN: return ifPRChallan(refVchType, reference.TranType);
                default: return true;
            }
        }
    }
}
