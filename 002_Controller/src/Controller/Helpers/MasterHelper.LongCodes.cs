namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>masterCode2Alias for a code held as long (the stock DTOs keep master codes as long).</summary>
        public static string masterCode2Alias(long mastCode, int mastType) => masterCode2Alias((int)mastCode, mastType);
    }
}
