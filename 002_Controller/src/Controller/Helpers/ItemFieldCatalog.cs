/*
 * A name-to-number map shared across threads, with a lock object to guard it.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class ItemFieldCatalog
    {
        private static Dictionary<string, int>? cache;
        private static readonly object cacheLock = new object();
    }
}
