namespace Controller.Services
{
    // Writing back what a GSTIN check found: filing frequency and type of dealer.
    public partial class GSTINValidationService
    {
        /// <summary>Stores the GSTIN's filing frequency (1 monthly, 2 quarterly) in its status record.</summary>
        public void UpdateFilingFreqInDbOfGSTIN(string gstin, int filingFreq, bool updateAll) =>
            Repo.UpdateFilingFreqOfGSTIN(gstin, filingFreq, updateAll);

        /// <summary>Sets the type of dealer on the accounts that carry this GSTIN.</summary>
        public void UpdateTypeOfDealerInAccMast(string gstin, int dealerType) =>
            Repo.UpdateTypeOfDealerInAccMast(gstin, dealerType);
    }
}
