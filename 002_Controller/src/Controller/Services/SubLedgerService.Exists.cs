namespace Controller.Services
{
    public partial class SubLedgerService
    {
        /// <summary>True when sub ledgers are kept under the general ledger accCode.</summary>
        public bool IsSLExistUnderGL(long accCode) => mastListingRepository.IsSLExistUnderGL(accCode);
    }
}
