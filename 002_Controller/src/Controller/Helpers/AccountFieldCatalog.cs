/*
 * Holds a static string-to-int map and one static lock object for this class.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class AccountFieldCatalog
    {
        private static Dictionary<string, int> _aliasMap;
        private static readonly object Gate = new object();
    }
}
