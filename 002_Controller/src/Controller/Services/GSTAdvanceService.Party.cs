using Controller.Helpers;

namespace Controller.Services
{
    /// <summary>
    /// Party lookups the accounting vouchers make while filling their GST summary.
    /// </summary>
    public partial class GSTAdvanceService
    {
        /// <summary>GST TIN digits of the party's state ("" when unknown); the state code comes back in stateCode.</summary>
        public string getStateTinDigitFromPartyCode(long partyCode, ref long stateCode)
        {
            string tin = MasterHelper.getStateTinDigitfromPartyCode(partyCode, out int code);
            stateCode = code;
            return tin;
        }

        public long getCountryCodeFromPartyCode(long partyCode) => gstAdvanceRepository.getCountryCodeFromPartyCode(partyCode);

        public int getTypeOfDealerGSTforPartyCode(long partyCode) => gstAdvanceRepository.GetTypeOfDealerGSTforPartyCode(partyCode);

        public string getPartyGSTINfromPartyCode(long partyCode) => gstAdvanceRepository.GetPartyGSTINfromPartyCode(partyCode);

        /// <summary>Region of the party's state (see MasterHelper.GetStateLocType).</summary>
        public int getStateLocType(long stateCode) => MasterHelper.GetStateLocType(stateCode);
    }
}
