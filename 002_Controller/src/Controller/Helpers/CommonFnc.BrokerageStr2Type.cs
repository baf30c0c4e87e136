namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// The commission mode of its display name (getBrokerageType2Str's names, case ignored); an unknown
        /// name gives lump sum (1), the mode getBrokerageType2Str shows for an unknown code.
        /// </summary>
        public static int getBrokerageStr2Type(string name)
        {
            string n = (name ?? "").Trim();
            for (int i = 0; i < BrokerageTypeNames.Length; i++)
                if (string.Equals(BrokerageTypeNames[i], n, System.StringComparison.OrdinalIgnoreCase)) return i;
            return 1;
        }
    }
}
