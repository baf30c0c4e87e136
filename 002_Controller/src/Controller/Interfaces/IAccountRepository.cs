using System.Collections.Generic;
using Domain.Entities;

namespace Controller.Interfaces
{
    /// <summary>
    /// Creates, finds and validates account masters.
    /// </summary>
    public interface IAccountRepository
    {
        /// <summary>
        /// To create a new Master in Busy Database for AccountList Master excel import
        /// </summary>
        bool createAccount(string items, ref string msg);
        /// <summary>
        /// Overload that adds a uCLW flag to creation from a row string.
        /// </summary>
        bool createAccount(string items, ref string msg, bool uCLW);

        /// <summary> To modify an existing Master in Busy Database for AccountList Master excel import </summary>
        bool modifyAccount(string filldata, string fieldnames, ref string msg);


        bool createAccount(Master1Entity masterObj);
        bool saveAccMast4BulkCreationByGSTINFromXML(string inputXML, ref string errMessage);
        /// <summary>
        /// Looks up an account by name; the method name is kept as it is spelled.
        /// </summary>
        string getAccountByNamne(string strName);
        string getAccountByNameForOcr(string strName);
        bool checkIfAccountExists(string strName);

        /// <summary>
        /// Fills the given map of processed cheque numbers through the ref argument while returning
        /// the accounts.
        /// </summary>
        List<Master1Entity> getAccountList(ref Dictionary<int, string> hTableProcessedChequeNumbers);
        bool ifMultiCurrencyEnableInAccMast(long intMasterCode);

        /// <summary>Generic Master AadhaarNo Duplication</summary>
        string IsAadhaarNoAlreadyExist(string aadhaarNo, long mastCode = 0);

        /// <summary>To identify the Master 'GSTIN' is already exist</summary>
        string IsGSTINAlreadyExist(string mastGSTIN, long mastCode = 0);

        /// <summary>To identify the GSTIN/TIN is already exist in Busy Master</summary>
        string IsTin_GSTAlreadyExist(string vat, bool GSTINorTIN, long mastCode = 0);

        /// <summary>
        /// Null mcType or iGroup is allowed by the signature.
        /// </summary>
        bool updateScheduleIIICodes(int accCode, short? mcType, short? iGroup);

        string getEmailByMasterCode(int masterCode);

        bool updateEmailByMasterCode(int masterCode, string email);

        /// <summary>
        /// forWhatsApp picks which number field is updated.
        /// </summary>
        bool updateMobileByMasterCode(int masterCode, string mobileNo, bool forWhatsApp);

        /// <summary>
        /// Returns the whatsapp1/mobile1 value for a given Master Code.
        /// </summary>
        string getWhatsAppOrMobileByMasterCode(int masterCode, bool forWhatsApp);

        /// <summary>
        /// Zero sCenCode and siteCode are the defaults when no centre or site is passed.
        /// </summary>
        string getGSTINForPartyCode(long accCode, long sCenCode = 0, int siteCode = 0);

        /// <summary>
        /// Creates the account dto.Name under the group dto.ParentGroup (or tmpParentGrpCode) when
        /// oldName is blank, else updates (and may rename) the account named oldName; keeps the whole DTO.
        /// </summary>
        bool saveAccountDTO(Controller.DTOs.AccountDTO dto, string oldName, ref string errorMessage);

        /// <summary>
        /// The DTO the last saveAccountDTO stored (Code from the row), or for an account never saved
        /// that way its Code/Name/Alias/PrintName/MasterType/parent group; null when absent.
        /// </summary>
        Controller.DTOs.AccountDTO getAccountDTOByName(string name);
    }
}
