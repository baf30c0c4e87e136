/*
 * Describes a DSMAST record in one object: its descriptive flags, a list of nested DSNature
 * entries, and an ApprovalDetailsDTO with approval settings.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class DSMastDTO
    {
        public string DSMASTDESC { get; set; }
        public int DSMASTID { get; set; }
        public int FBRMASTID { get; set; }
        public bool INCLUDEDENAIR { get; set; }
        public bool STOCKISTSREQUIRED { get; set; }
        public bool ALLOWNOSTOCKISTS { get; set; }
        public bool STOCKISTSTRADELEVEL { get; set; }
        public bool FBRSTOCKIST { get; set; }
        public bool OMITEXPIREDSTOCKIST { get; set; }
        public bool ACTIVE { get; set; }
        /// <summary>
        /// Natures has no initializer, so callers that iterate it must check for null.
        /// </summary>
        public List<DSNature> Natures { get; set; }
        public int APPROVALFLAG { get; set; }
        public ApprovalDetailsDTO APPROVALDETAILS { get; set; }
        /// <summary>
        /// CONDSPERCENTAGE and CONDSAMOUNT are long, so they hold only whole numbers; a fractional
        /// value cannot be stored.
        /// </summary>
        public long CONDSPERCENTAGE { get; set; }
        public long CONDSAMOUNT { get; set; }
        public bool EBDENAIR { get; set; }

        /// <summary>
        /// Each DSNature carries its own id, active flag, discount basis numbers and caption, plus
        /// posting options naming the account or party head to post to.
        /// </summary>
        public class DSNature
        {
            public int ID { get; set; }
            public int EDOMNATUREID { get; set; }
            public string NATUREKEY { get; set; }
            public bool NATUREDEFAULT { get; set; }
            public string TICODE { get; set; }
            public bool NATUREALLOW { get; set; }
            public string MALLKEY { get; set; }
            public bool NATUREACTIVE { get; set; }
            public int DiscountBasis { get; set; }
            public int DiscountPerBasis { get; set; }
            public string DiscountCaption { get; set; }
            public bool PostInAccount { get; set; }
            public string AccHeadToPost { get; set; }
            public bool PostInPartyAccount { get; set; }
            public string PartyAccHeadToPost { get; set; }
            public bool AffectCostOfGoods { get; set; }
        }
    }
}
