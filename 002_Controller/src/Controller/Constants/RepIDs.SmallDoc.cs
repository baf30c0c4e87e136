namespace Controller.Constants
{
    public partial class RepIDs
    {
        /// <summary>
        /// Print reports whose standard format is the small document format, as the print format
        /// configuration screen (FrmConfigPRRepViewModel.ifSmallDoc) lists them; the others use
        /// the large format.
        /// </summary>
        public static bool isSmallDocFormat(int prid)
        {
            switch (prid)
            {
                case 3: case 4: case 5: case 12: case 25:
                case 150: case 151: case 152: case 153: case 154: case 155:
                case 200: case 201: case 205:
                    return true;
                default:
                    return false;
            }
        }
    }
}
