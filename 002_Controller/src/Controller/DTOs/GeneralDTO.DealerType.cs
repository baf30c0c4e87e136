namespace Controller.DTOs
{
    public partial class GeneralDTO
    {
        /// <summary>
        /// The party's type of dealer, in the GSTIN rows IGSTRepository.getGSTINDataForBulk gives
        /// the bulk GSTIN validation screen.
        /// </summary>
        public string S17 { get; set; }
    }
}
