/*
 * Wraps a HybridCache instance together with a Dapper wrapper and the database connection handed
 * to the CacheManager base, and builds cache keys scoped by type name. The key dictionary is
 * concurrent, so it can be shared by parallel callers.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Linq.Expressions;
using System.Security.Policy;
using Dapper;
using Domain.Interface.Services;
using Domain.ViewModels;
using Microsoft.Extensions.Caching.Hybrid;

namespace Infrastructure.Cache
{
    public class HybridCacheService : CacheManager, IHybridCacheService
    {
        private readonly ConcurrentDictionary<string, string> registeredCachedKeys;

        private readonly HybridCache hybridCache;
        private readonly IDapperWrapper dapperWrapper;

        public HybridCacheService(IDapperWrapper dapperWrapper, IDbConnection connection, HybridCache hybridCache) : base(connection)
        {
            this.registeredCachedKeys = new ConcurrentDictionary<string, string>();
            this.dapperWrapper = dapperWrapper;
            this.hybridCache = hybridCache;
        }

        private string GetCacheKey<T>(string key)
        {
            // Prefixes the key with the type's simple name, so GetCacheKey<string>("5") gives
            // "String_5"; types with the same Name in different namespaces map to the same key.
            string fullCacheKey = typeof(T).Name + "_" + key;

            return fullCacheKey;
        }
    }
}
