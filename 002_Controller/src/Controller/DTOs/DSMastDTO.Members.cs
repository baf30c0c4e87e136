using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The DSMastDTO members the program reads and sets.
    /// </summary>
    public partial class DSMastDTO
    {
        public object AccHeadToPost { get; set; }
        public bool AccInMatRcpt { get; set; }
        public bool AccInStkTransfer { get; set; }
        public bool AccinMatIssue { get; set; }
        public object AffectCostOfGoods { get; set; }
        public bool CalculateDiscOnAmt { get; set; }
        public List<DSMastDTO.DSNature> DSNatures { get; set; }
        public int DSType { get; set; }
        public int DiscountBasis { get; set; }
        public string DiscountCaption { get; set; }
        public int DiscountPerBasis { get; set; }
        public string Name { get; set; }
        public int NoOfDisc { get; set; }
        public object PartyAccHeadToPost { get; set; }
        public object PostInAccount { get; set; }
        public string PostInPartyAccount { get; set; }
        public int TmpCode { get; set; }
    }
}
