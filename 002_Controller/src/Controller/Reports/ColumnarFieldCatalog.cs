/*
 * Declares, in this part of a partial static class, state that every caller shares. It holds a
 * field-list cache keyed by integer, a lock, a load token, the last voucher error text and four
 * sets of field names.
 */
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Reports
{
    public static partial class ColumnarFieldCatalog
    {
        private static readonly Dictionary<int, List<PRFieldInfoDTO>> fieldCache;
        private static readonly object cacheLock;
        private static object loadToken;
        public static string LastAccVchError;
        private static readonly HashSet<string> fieldNamesSet1;
        private static readonly HashSet<string> fieldNamesSet2;
        private static readonly HashSet<string> fieldNamesSet3;
        private static readonly HashSet<string> fieldNamesSet4;
    }
}
