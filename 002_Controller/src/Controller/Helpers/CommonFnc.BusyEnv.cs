using Controller.Constants;
using Microsoft.Win32;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        private const string MODEL_REGISTRY_PATH = "Software\\VB and VBA Program Settings\\SyteRia\\RegKey";

        /// <summary>
        /// The edition the Data Management screen stored ("ec" for SQL Server, anything else Access);
        /// an active session override's edition comes first.
        /// </summary>
        public static string readModelFromRegistry()
        {
            if (SessionOverride.IsActive && SessionOverride.Edition != null)
                return SessionOverride.Edition;
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(MODEL_REGISTRY_PATH))
                return key?.GetValue("Edition", "")?.ToString() ?? "";
        }

        /// <summary>Stores the edition as the Data Management screen does ("ec" SQL Server, "em" Access).</summary>
        public static void writeModelToRegistry(string edition)
        {
            using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(MODEL_REGISTRY_PATH))
                key.SetValue("Edition", edition ?? "", RegistryValueKind.String);
        }

        /// <summary>
        /// Sets the database provider of the session from the stored edition, as the Data Management
        /// screen saves it: "ec" is SQL Server, any other value MS Access.
        /// </summary>
        public static void setBusyEnv()
        {
            GlobalVars.provider = readModelFromRegistry() == "ec" ? Provider.sqlserver : Provider.access;
        }
    }
}
