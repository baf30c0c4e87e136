namespace Controller.Constants
{
    /// <summary>
    /// Global code-level feature flags.
    /// </summary>
    public static class FeatureFlags
    {
        /// <summary>
        /// When true, the home page launches a background warmup chain at startup.
        /// </summary>
        public const bool UseBackgroundRefresher = false;

        /// <summary>
        /// Lets the home page consume pending tile-click requests.
        /// </summary>
        public const bool EnablePendingTileNavigation = false;
    }
}
