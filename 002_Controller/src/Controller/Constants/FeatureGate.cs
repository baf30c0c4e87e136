using Controller.DTOs;
using System.Collections.Generic;

namespace Controller.Constants
{
    /// <summary>
    /// A lazily filled cache of feature info keyed by feature code, guarded by syncLock.
    /// </summary>
    public static class FeatureGate
    {
        private static readonly object syncLock = new object();
        /// <summary>
        /// Null means the cache has not been loaded yet, so readers must handle null and populate
        /// it under syncLock.
        /// </summary>
        private static Dictionary<string, FeatureInfoDTO> featureCache = null;

        /// <summary>
        /// Replaces the cache with the licence's features, keyed by feature code.
        /// </summary>
        public static void Load(IEnumerable<FeatureInfoDTO> features)
        {
            var cache = new Dictionary<string, FeatureInfoDTO>(System.StringComparer.OrdinalIgnoreCase);
            if (features != null)
            {
                foreach (FeatureInfoDTO f in features)
                {
                    if (f != null && !string.IsNullOrEmpty(f.Feature_Str))
                        cache[f.Feature_Str] = f;
                }
            }
            lock (syncLock)
            {
                featureCache = cache;
            }
        }

        /// <summary>
        /// Drops the cache (log-out, licence change).
        /// </summary>
        public static void Clear()
        {
            lock (syncLock)
            {
                featureCache = null;
            }
        }

        /// <summary>
        /// True only for a feature the loaded licence lists as active; before a licence is loaded
        /// every feature is off.
        /// </summary>
        public static bool IsEnabled(string featureCode)
        {
            lock (syncLock)
            {
                return featureCache != null && featureCode != null
                    && featureCache.TryGetValue(featureCode, out FeatureInfoDTO f) && f.Activate;
            }
        }

        /// <summary>
        /// The usage limit of an active feature; 0 when the feature is off or not licensed.
        /// </summary>
        public static long GetLimit(string featureCode)
        {
            lock (syncLock)
            {
                if (featureCache != null && featureCode != null
                    && featureCache.TryGetValue(featureCode, out FeatureInfoDTO f) && f.Activate)
                    return f.Limit;
                return 0;
            }
        }
    }
}
