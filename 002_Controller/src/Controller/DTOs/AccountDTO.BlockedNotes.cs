namespace Controller.DTOs
{
    public partial class AccountDTO
    {
        /// <summary>
        /// Notes given when the account was blocked (shown beside MasterBlocked, as CCMastDTO/TDSCatMastDTO.BlockedNotes).
        /// </summary>
        public string BlockedNotes { get; set; }
    }
}
