/*
 * Declares a party search by email or mobile, GSTIN and PAN with per-field match flags, and a
 * filtered listing of an account's transactions between two int dates.
 */
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface ISearchPartyRepository
    {
        SearchPartyResponseDTO searchMobileNoAndParty(string EmailOrMobileNo, string GstinNo, string PAN,
                                        bool shouldItMatchEmail, bool shouldItMatchMobile, bool shouldItmatchGstinNo);

        System.Collections.Generic.List<SearchPartyTranDTO> getAllTran(long accCode, int FromDate, int ToDate,
            int txnType, string Narration, string chqDet, string itmNarr, bool fromDespatchRegister);
    }
}
