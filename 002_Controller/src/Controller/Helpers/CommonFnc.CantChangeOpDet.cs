namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Why opening details (opening serial numbers, pending orders/challans) can not be changed: they are
        /// entered in the company's first financial year only.
        /// </summary>
        public static string getCantChangeOpDetMsg()
            => "Opening details can be changed only in the first financial year of the company.";
    }
}
