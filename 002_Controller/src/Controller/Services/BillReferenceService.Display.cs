using System;
using System.Collections.Generic;
using System.Linq;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Services
{
    // The pending / add-to references the bill-by-bill popup lists, with their display lines.
    public partial class BillReferenceService
    {
        /// <summary>
        /// Pending references of the account on the side that <paramref name="balanceMode"/>'s sign
        /// selects, up to <paramref name="maxRefDate"/> (null: all), each with its list line
        /// ("No (25) Amount Dr/Cr, Due on dd-MM-yyyy"). Branch selection is the repository's.
        /// </summary>
        public List<(ReferenceDTO reference, string displayText)> GetPendingReferencesForDisplay(long accCode, double balanceMode,
            DateTime? maxRefDate, long refGrpCode, long exclVchCode, long branchCode, bool isMultiBranch)
        {
            return withDisplay(_repo.GetPendingReferences(accCode, balanceMode, maxRefDate, exclVchCode, 0L, refGrpCode, false));
        }

        /// <summary>
        /// References of the account on the same side as <paramref name="amount"/>, to which the
        /// amount can be added, each with its list line.
        /// </summary>
        public List<(ReferenceDTO reference, string displayText)> GetAddReferencesForDisplay(long accCode, double amount,
            long refGrpCode, long branchCode, bool isMultiBranch)
        {
            // The repository lists the references that adjust a line of the sign it is given: those on
            // the line's own side are the ones that adjust the opposite sign.
            return withDisplay(_repo.GetPendingReferences(accCode, -amount, null, 0L, 0L, refGrpCode, false));
        }

        /// <summary>
        /// What typing the existing reference number <paramref name="refNo"/> means for this line:
        /// "Append" when the line is on the same side as the existing bill and the bill is among
        /// the add-to references, "Adjust" when it is on the other side and the bill is still
        /// pending, else "No Action".
        /// </summary>
        public string DetermineRefAction(int refType, long accCode, long refGrpCode, string refNo, double reqValue,
            List<(ReferenceDTO reference, string displayText)> pendingRefs,
            List<(ReferenceDTO reference, string displayText)> addRefs, double existingRefValue)
        {
            if (string.IsNullOrWhiteSpace(refNo) || Math.Abs(reqValue) < 0.000000001 || Math.Abs(existingRefValue) < 0.000000001)
                return "No Action";
            bool sameSide = (reqValue < 0) == (existingRefValue < 0);
            if (sameSide)
                return contains(addRefs, refNo) ? "Append" : "No Action";
            return contains(pendingRefs, refNo) ? "Adjust" : "No Action";
        }

        /// <summary>
        /// The popup's row that adjusts a pending bill: against its number and code, on the side opposite to
        /// its balance, for what is left of the line's amount (lineValue less the rows already entered) up to
        /// the bill's balance; a line with no amount yet takes the whole balance.
        /// </summary>
        public ReferenceDTO adjustmentAgainst(ReferenceDTO bill, double lineValue, IEnumerable<ReferenceDTO> rows)
        {
            double pending = Math.Abs(bill.tmpBalance1), left = Math.Abs(lineValue) - Math.Abs(rows.Sum(r => r.Value1));
            double amt = Math.Abs(lineValue) < 0.000000001 ? pending : Math.Max(0, Math.Min(left, pending));
            return new ReferenceDTO
            {
                Method = VoucherConstants.METHOD_ADJUSTMENT, No = bill.No, tmpRefCode = bill.tmpRefCode, Date = bill.Date, DueDate = bill.DueDate,
                Value1 = bill.tmpBalance1 > 0 ? -amt : amt
            };
        }

        private static bool contains(List<(ReferenceDTO reference, string displayText)> refs, string refNo)
        {
            if (refs == null) return false;
            string wanted = refNo.Trim();
            foreach (var r in refs)
                if (string.Equals(r.reference?.No?.Trim(), wanted, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        private static List<(ReferenceDTO reference, string displayText)> withDisplay(List<ReferenceDTO> refs)
        {
            var list = new List<(ReferenceDTO reference, string displayText)>();
            if (refs == null) return list;
            foreach (ReferenceDTO r in refs)
            {
                if (r == null) continue;
                string no = r.No ?? "";
                no = no.Length >= 25 ? no.Substring(0, 25) : no.PadRight(25);
                string amt = Math.Abs(r.tmpBalance1).ToString("F" + CompSettings.CurDecimal) + (r.tmpBalance1 > 0 ? " Cr" : " Dr");
                string due = r.DueDate == default(DateTime) ? "" : r.DueDate.ToString("dd-MM-yyyy");
                list.Add((r, no + " " + amt.PadLeft(15) + ", Due on " + due));
            }
            return list;
        }
    }
}
