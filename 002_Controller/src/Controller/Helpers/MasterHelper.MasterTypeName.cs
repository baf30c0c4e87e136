namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        /// <summary>
        /// Name of a master type ("Account", "Item Group", ...) for messages, from the master type
        /// names of MastConfigService; empty for a type it does not name.
        /// </summary>
        public static string GetMasterNameFromMasterType(short masterType) => new Controller.Services.MastConfigService().MasterType2Name(masterType);
    }
}
