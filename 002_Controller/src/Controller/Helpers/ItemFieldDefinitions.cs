/*
 * Item field definitions as name, number and visibility triples, with optional name-to-number and
 * name-list lookups.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static partial class ItemFieldDefinitions
    {
        public static readonly IReadOnlyList<(string Name, int Number, bool Visible)> All;
        private static Dictionary<string, int>? _byName;
        private static List<string>? _names;
    }
}
