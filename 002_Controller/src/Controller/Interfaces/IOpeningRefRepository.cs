using Controller.DTOs;
using System.Collections.Generic;

namespace Controller.Interfaces
{
    /// <summary>
    /// Contract for opening references held against a party's opening stock, keyed by party,
    /// voucher code and serial number.
    /// </summary>
    public interface IOpeningRefRepository
    {
        List<OpeningRefDTO> LoadReferences(int partyCode, int vchCode, int srNo, int stockType);
        /// <summary>
        /// Failure is reported by a false return, with the reason written into error.
        /// </summary>
        bool SaveNewReference(int partyCode, int vchCode, int srNo, int itemCode, int stockType, OpeningRefDTO dto, ref string error);
        bool ModifyReference(int partyCode, int itemCode, int vchCode, int srNo, OpeningRefDTO dto, ref string error);
        bool DeleteReference(int partyCode, int itemCode, int refCode, int vchCode, int srNo, ref string error);
        /// <summary>
        /// Lets a caller check whether a reference already has adjustments against it before
        /// changing or removing it.
        /// </summary>
        bool HasAdjustments(int partyCode, int refCode);
        int GetNextRefCode();
        /// <summary>
        /// Checks that a new reference number is not already taken within this voucher type, party,
        /// voucher and stock type.
        /// </summary>
        bool NewRefNoExists(int vchType, int partyCode, int vchCode, string refNo, int stockType);
        /// <summary>
        /// The opening references of a party's item (no voucher: vchCode 0), in reference code order.
        /// </summary>
        List<OpeningRefDTO> LoadItemReferences(int partyCode, int itemCode, int stockType);
        /// <summary>
        /// Another opening reference of the party, item and stock type (not excludeRefCode) has the number.
        /// </summary>
        bool ItemRefNoExists(int partyCode, int itemCode, int stockType, string refNo, int excludeRefCode);
    }
}
