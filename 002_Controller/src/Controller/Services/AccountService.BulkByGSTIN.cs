using Controller.DTOs;

namespace Controller.Services
{
    public partial class AccountService
    {
        /// <summary>
        /// Creates one account of the bulk creation by GSTIN (FrmMultipleAccountCreationByGSTIN): a new account from
        /// the DTO the screen fills from the GSTIN's portal details; false with the reason when it cannot be created
        /// (e.g. the name is already used).
        /// </summary>
        public bool saveAccMast4BulkCreationByGSTIN(AccountDTO dto, ref string errMsg) => createAccount(dto, ref errMsg);
    }
}
