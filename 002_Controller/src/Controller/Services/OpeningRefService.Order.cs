using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    // Opening references of a party's item for the pending orders, quotations, challans and indents (frmOrderOpDet).
    // They belong to no voucher: each is kept under the party, the item and the voucher type as its stock type,
    // with voucher code 0 and serial 0; the grid position travels in the reference's own SrNo.
    public partial class OpeningRefService
    {
        private static readonly int[] refVchTypes =
        {
            VoucherConstants.SALE_ORDER, VoucherConstants.PURCHASE_ORDER, VoucherConstants.SALE_QUOTATION,
            VoucherConstants.PURCHASE_QUOTATION, VoucherConstants.SALE, VoucherConstants.PURCHASE,
            VoucherConstants.SALE_RETURN, VoucherConstants.PURCHASE_RETURN, VoucherConstants.PURCHASE_INDENT
        };

        // Outward types: what is pending goes out of stock, so their quantities and amounts are kept negative.
        private static readonly int[] outwardVchTypes =
        {
            VoucherConstants.SALE_ORDER, VoucherConstants.SALE_QUOTATION, VoucherConstants.SALE, VoucherConstants.PURCHASE_RETURN
        };

        public OpeningRefService() : this(ServiceRegistry.Resolve<IOpeningRefRepository>())
        {
        }

        public OpeningRefService(IOpeningRefRepository repository)
        {
            openingRefRepository = repository;
        }

        /// <summary>The record (stock) type the references of vchType are kept under: the voucher type; 0 when it keeps none.</summary>
        public static int GetRecType(int vchType) => refVchTypes.Contains(vchType) ? vchType : 0;

        /// <summary>Purchase indents carry no prices.</summary>
        public static bool HidePriceColumns(int vchType) => vchType == VoucherConstants.PURCHASE_INDENT;

        /// <summary>Outward types keep their quantities and amounts negative.</summary>
        public static bool IsQtyNegative(int vchType) => outwardVchTypes.Contains(vchType);

        /// <summary>
        /// Checks the rows before a save: each needs a reference number, used once; a warehouse where the company keeps
        /// several (showMC); and a quantity (the main one, or the alternate one where shown).
        /// </summary>
        public bool ValidateReferences(List<OpeningRefDTO> rows, int vchType, int itemCode, int partyCode, ref string error,
            bool showMC, bool showAltQty)
        {
            var refNos = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (OpeningRefDTO row in rows)
            {
                string at = " at S.No. " + row.SrNo + ".";
                if (string.IsNullOrWhiteSpace(row.RefNo))
                {
                    error = "Reference No. cannot be blank" + at;
                    return false;
                }
                if (!refNos.Add(row.RefNo.Trim()))
                {
                    error = "Reference No. '" + row.RefNo.Trim() + "' is repeated" + at;
                    return false;
                }
                if (showMC && row.WarehouseCode <= 0)
                {
                    error = "Warehouse not specified" + at;
                    return false;
                }
                if (row.Qty1 == 0 && (!showAltQty || row.Qty2 == 0))
                {
                    error = "Quantity cannot be zero" + at;
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Saves the rows as the references of the party's item: references loaded but no longer in the grid are
        /// removed, those still there modified, new ones added; outward types get negative quantities and amounts.
        /// False with the reason in error at the first one refused.
        /// </summary>
        public bool SaveReferences(int vchType, int itemCode, int partyCode, List<OpeningRefDTO> loaded, List<OpeningRefDTO> rows,
            ref string error)
        {
            int stockType = GetRecType(vchType);
            var kept = new HashSet<int>(rows.Where(r => r.RefCode > 0).Select(r => r.RefCode));
            foreach (OpeningRefDTO old in loaded ?? new List<OpeningRefDTO>())
            {
                if (!kept.Contains(old.RefCode) && !openingRefRepository.DeleteReference(partyCode, itemCode, old.RefCode, 0, 0, ref error))
                    return false;
            }
            var loadedCodes = new HashSet<int>((loaded ?? new List<OpeningRefDTO>()).Select(r => r.RefCode));
            foreach (OpeningRefDTO row in rows)
            {
                if (IsQtyNegative(vchType))
                {
                    row.Qty1 = -Math.Abs(row.Qty1);
                    row.Qty2 = -Math.Abs(row.Qty2);
                    row.Amount = -Math.Abs(row.Amount);
                }
                bool ok = row.RefCode > 0 && loadedCodes.Contains(row.RefCode)
                    ? openingRefRepository.ModifyReference(partyCode, itemCode, 0, 0, row, ref error)
                    : openingRefRepository.SaveNewReference(partyCode, 0, 0, itemCode, stockType, row, ref error);
                if (!ok) return false;
            }
            return true;
        }
    }
}
