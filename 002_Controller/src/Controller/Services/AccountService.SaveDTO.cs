using Controller.DTOs;

namespace Controller.Services
{
    /// <summary>
    /// Saving a whole account master (FrmAccountOther, CustomerMast, CreateInvoice): a new account,
    /// or the account now named oldName.
    /// </summary>
    public partial class AccountService
    {
        public bool createAccount(AccountDTO dto, ref string msg) => _repository.saveAccountDTO(dto, null, ref msg);

        public bool modifyAccount(string oldName, AccountDTO dto, ref string msg) => _repository.saveAccountDTO(dto, oldName, ref msg);
    }
}
