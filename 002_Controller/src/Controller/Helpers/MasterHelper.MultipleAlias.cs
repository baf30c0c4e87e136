namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// Whether the alias is one of the multiple aliases kept for the given account.
        /// </summary>
        public static bool CheckIfMultipleAliasExistsForGivenAcc(long accCode, string alias)
            => repository().checkIfMultipleAliasExistsForGivenAcc(accCode, alias);
    }
}
