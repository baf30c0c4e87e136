namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>As getStateTinDigitfromPartyCode(partyCode, out int), for callers that keep the state code as a long.</summary>
        public static string getStateTinDigitfromPartyCode(long partyCode, out long stateCode)
        {
            string tin = getStateTinDigitfromPartyCode(partyCode, out int code);
            stateCode = code;
            return tin;
        }
    }
}
