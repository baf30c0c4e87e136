using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Initializer
{
    /// <summary>
    /// Runs one-time setup of the infrastructure layer under _lockObject.
    /// </summary>
    public static class InfrastructureInitializer
    {
        private static readonly object _lockObject = new object();
        /// <summary>
        /// True once initialization has run.
        /// </summary>
        public static bool initialized = false;
    }
}
