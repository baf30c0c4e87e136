using System;
using System.Collections.Generic;
using System.Linq;

namespace Controller.Helpers
{
    public static partial class AccountFieldCatalog
    {
        /// <summary>Account field names and their numbers (from AccountFieldDefinitions).</summary>
        public static IReadOnlyDictionary<string, int> GetAll()
        {
            lock (Gate)
            {
                return _aliasMap ?? (_aliasMap = AccountFieldDefinitions.All.ToDictionary(f => f.Name, f => f.Code, StringComparer.OrdinalIgnoreCase));
            }
        }
    }
}
