using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        // The master screens pass the master kind as Controller.Constants.MasterType (whose values
        // are the MasterConstants codes the int forms take).
        public static bool MasterNameExist(string name, MasterType masterType, bool ignoreCase = true)
            => MasterNameExist(name, (int)masterType, ignoreCase);

        public static int MasterName2CodeIfExist(string name, MasterType masterType)
            => MasterName2CodeIfExist(name, (int)masterType);
    }
}
