/*
 * Gives three entry points, each fixing the arguments that AssemblyLoader forwards to
 * Infrastructure initialization.
 */
namespace Presentation.DatabaseInitializer
{
    public class DbConfigSetter
    {
        public void loadCompRep() => AssemblyLoader.LoadAndInitializeInfrastructure(registerCompReg: true, isSqlDb: true);

        public void loadCommonRepOnly()
        {
            // The common-repository-only load always passes isSqlDb as false.
            bool useSql = false;
            AssemblyLoader.LoadAndInitializeInfrastructure(registerCompReg: false, isSqlDb: useSql, commonRepOnly: true);
        }

        public void setDbConfig(string compCode, int fy, string accessDbPath = "")
        {
            // Only a provider value of 2 selects SQL; any other value initializes with isSqlDb
            // false.
            bool useSql = Controller.Constants.GlobalVars.provider == 2;
            AssemblyLoader.LoadAndInitializeInfrastructure(registerCompReg: false, isSqlDb: useSql, compCode: compCode, fy: fy, accessDbPath: accessDbPath);
        }
    }
}
