/*
 * Holds the four field-kind texts and a cache of name lists per (vchType, typeTyMode) pair. It
 * also keeps an index from the same kind of pair to each field's FieldSlot by name, along with two
 * lock objects.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class ImportVchFieldCatalog
    {
        public const string TYPE_HEADER = "Header Field";

        public const string TYPE_ITEM = "Item Field";

        public const string TYPE_BS = "Bill Sundries";

        public const string TYPE_BODY = "Body Field";

        private static readonly object _gate = new object();

        private static readonly Dictionary<(int vchType, int typeTyMode), IList<string>> _cache;

        private static object _defRows;

        private static readonly HashSet<string> _fillDetsOnlyTypes;

        private static readonly object _idxLock;

        private static readonly Dictionary<(int vchType, int typeModeOrMastType), Dictionary<string, FieldSlot>>
            _idxByName;

        /// <summary>
        /// FieldSlot is a struct, so one read from the index is a copy; changing it leaves the
        /// stored one as it was.
        /// </summary>
        private struct FieldSlot
        {
            public int SlotIndex;

            public int SlotLength;
        }

        public class DefaultRow
        {
            private int _vchType;

            private int _typeTyMode;

            private string _fieldName;

            private string _fieldType;
        }
    }
}
