namespace Controller.Services
{
    public partial class MasterService
    {
        /// <summary>Name of the state master whose GST state code (TIN digits, e.g. "27") is given; "" when none has it.</summary>
        public string GetStateFromTINDigit(string tinDigit)
        {
            if (string.IsNullOrWhiteSpace(tinDigit)) return "";
            int stateCode = Repo.tinDigit2StateCode(tinDigit.Trim());
            return stateCode > 0 ? (Controller.Helpers.MasterHelper.masterCode2NameIfExist(stateCode) ?? "") : "";
        }
    }
}
