using System;
using System.Collections.Generic;
using System.Linq;

namespace Controller.Helpers
{
    public static partial class ItemFieldCatalog
    {
        /// <summary>Item field names and their numbers (from ItemFieldDefinitions).</summary>
        public static IReadOnlyDictionary<string, int> GetAll()
        {
            lock (cacheLock)
            {
                return cache ?? (cache = ItemFieldDefinitions.All.ToDictionary(f => f.Name, f => f.Number, StringComparer.OrdinalIgnoreCase));
            }
        }
    }
}
