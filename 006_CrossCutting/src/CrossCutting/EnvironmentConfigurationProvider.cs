namespace CrossCutting
{
    public class EnvironmentConfigurationProvider
    {
        public static IConfigurationProvider Provide(string dashEnvironment) 
        {
            // String switch compares exactly, so matching is case-sensitive.
            switch (dashEnvironment)
            {
                case Consts.DashEnvironment.Local: return new LocalConfigurationProvider();
                case Consts.DashEnvironment.Development: return new DevelopmentConfigurationProvider();
                case Consts.DashEnvironment.Test: return new TestConfigurationProvider();
                case Consts.DashEnvironment.PreProduction: return new PreProductionConfigurationProvider();
                case Consts.DashEnvironment.Production: return new ProductionConfigurationProvider();
                // Any stage name that matches none of the cases, including null, gets the
                // development settings, so a misspelled stage silently runs with development
                // configuration rather than failing.
                default: return new DevelopmentConfigurationProvider();
            }

        }
    }
}
