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
    }
}
