using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// Region of a party's state: Local when it is the company's state (CompSettings.State) or unknown (0),
        /// else Central.
        /// </summary>
        public static int GetStateLocType(long stateCode)
        {
            return stateCode == 0 || stateCode == CompSettings.State ? (int)LocType.Local : (int)LocType.Central;
        }
    }
}
