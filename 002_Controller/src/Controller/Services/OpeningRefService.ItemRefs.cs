using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    public partial class OpeningRefService
    {
        /// <summary>The opening references of the party's item for vchType, in reference code order.</summary>
        public List<OpeningRefDTO> LoadReferences(int vchType, int itemCode, int partyCode)
            => openingRefRepository.LoadItemReferences(partyCode, itemCode, GetRecType(vchType));

        /// <summary>
        /// Whether another opening reference of the party's item under recType (not excludeRefCode) has the number.
        /// </summary>
        public bool CheckRefNoExists(int recType, int itemCode, int partyCode, string refNo, int excludeRefCode)
            => openingRefRepository.ItemRefNoExists(partyCode, itemCode, recType, refNo, excludeRefCode);
    }
}
