namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// Serial number of a physical disk ("" when it cannot be read). Only the first disk
        /// (index 0) is readable here: the licensing part's machine identifier reads it.
        /// </summary>
        public static string getHDSerialNo(int diskIndex)
        {
            if (diskIndex != 0) return "";
            return new Heimdall.Licensing.MachineIdentifierService().GetHDSerialNoNew();
        }
    }
}
