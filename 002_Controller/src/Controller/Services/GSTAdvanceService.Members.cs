using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class GSTAdvanceService
    {
        public bool ifGSTAdvanceRefAdjusted(string refNo, long partyCode, int vchType) => gstAdvanceRepository.ifGSTAdvanceRefAdjusted(refNo, partyCode, vchType);
        public bool ifVATAdvanceRefAdjusted(string refNo, long partyCode, int vchType) => gstAdvanceRepository.ifVATAdvanceRefAdjusted(refNo, partyCode, vchType);
        public bool checkIfRefNoExistForPartyInAdvance(string refNo, long partyCode, long exclVchCode, int vchType) => gstAdvanceRepository.checkIfRefNoExistForPartyInAdvance(refNo, partyCode, exclVchCode, vchType);
        public bool checkIfRefNoExistForPartyInAdvanceVAT(string refNo, long partyCode, long exclVchCode, int vchType) => gstAdvanceRepository.checkIfRefNoExistForPartyInAdvanceVAT(refNo, partyCode, exclVchCode, vchType);
        public List<ItemGstDetDTO> getPendingGSTAdvanceCol(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType) => gstAdvanceRepository.getPendingGSTAdvanceCol(partyCode, exclVchCode, vchDate, vchType, taxType);
        public List<ItemGstDetDTO> getPendingVATAdvanceCol(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType) => gstAdvanceRepository.getPendingVATAdvanceCol(partyCode, exclVchCode, vchDate, vchType, taxType);
    }
}
