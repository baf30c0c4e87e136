namespace Controller.DTOs
{
    public partial class VchGstSumDTO
    {
        /// <summary>
        /// GST reporting basis of the voucher's party (GSTRepBasis): 0 as per the party master,
        /// 1 the details given in the voucher (bill delivery state basis, as for an import).
        /// </summary>
        public enum VchGstPartyRepBasis
        {
            PartyMaster = 0,
            Import = 1,
        }
    }
}
