/*
 * Extends the default Enter handler with the column numbers of the party-wise GSTR-1 summary.
 * GSTIN is 1, party 3 and rate 4; quantity and free quantity are 7 and 8; taxable is 10; cess is
 * 20; IGST, CGST and SGST are 21 to 23.
 */
using Domain.DTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using Controller.Services;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class Gstr1PartyWiseSumOnEnterHandler : DefaultOnEnterHandler
    {
        private const int FIELD_GSTIN = 1;
        private const int FIELD_PARTY = 3;
        private const int FIELD_RATE = 4;
        private const int FIELD_QTY = 7;
        private const int FIELD_FREEQTY = 8;
        private const int FIELD_TAXABLE = 10;
        private const int FIELD_NORMALCESS = 20;
        private const int FIELD_IGST = 21;
        private const int FIELD_CGST = 22;
        private const int FIELD_SGST = 23;
    }
}
