namespace Controller.Services
{
    public partial class TranServices
    {
        /// <summary>
        /// True when an advance receipt/payment transaction exists in the company.
        /// </summary>
        public bool checkIfAdvanceTranExists() => tranServicesRepository.checkIfAdvanceTranExists();
    }
}
