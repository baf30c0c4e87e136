/*
 * Holds a read-only list of (Name, Code, IsDefault) entries, a string-to-int map and a name list,
 * all static.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class AccountFieldDefinitions
    {
        public static readonly IReadOnlyList<(string Name, int Code, bool IsDefault)> All;

        private static Dictionary<string, int> _aliasMap;

        private static List<string> _names;
    }
}
