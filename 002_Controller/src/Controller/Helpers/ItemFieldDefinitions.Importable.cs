using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.DTOs;

namespace Controller.Helpers
{
    /// <summary>
    /// The importable item fields: the settable plain members of ItemDTO (what ItemService.createItem saves), named
    /// ITEM_ + the member in UPPER_SNAKE (Name -> ITEM_NAME, MainUnit -> ITEM_MAIN_UNIT), except the members the import
    /// screen checks under its own names (FieldName); Number is the member's place.
    /// </summary>
    public static partial class ItemFieldDefinitions
    {
        internal static readonly IReadOnlyList<PropertyInfo> Members = ImportableMembers(typeof(ItemDTO));

        static ItemFieldDefinitions()
        {
            All = Members.Select((p, i) => (FieldName("ITEM_", p.Name), i, true)).ToList();
        }

        public static IReadOnlyList<string> ImportableNames
        {
            get { return _names ?? (_names = All.Where(f => f.Visible).Select(f => f.Name).ToList()); }
        }

        /// <summary>The ItemDTO member a field name is written to; null for an unknown name.</summary>
        public static PropertyInfo MemberOf(string fieldName)
        {
            if (_byName == null) _byName = All.ToDictionary(f => f.Name, f => f.Number, StringComparer.OrdinalIgnoreCase);
            return fieldName != null && _byName.TryGetValue(fieldName.Trim(), out int n) ? Members[n] : null;
        }

        /// <summary>
        /// The field name of a member: the names frmImportExcelViewModel checks (ITEM_GROUP / ACC_GROUP, CON_FACTOR_TYPE,
        /// MASTER_SERIES_GROUP, ITEM_OP_STOCK_MAIN_UNIT / _ALT_UNIT) for their members, else prefix + UPPER_SNAKE.
        /// </summary>
        internal static string FieldName(string prefix, string member)
        {
            switch (member)
            {
                case "ParentGroup": return prefix + "GROUP";
                case "ConFactorType": return "CON_FACTOR_TYPE";
                case "MasterSeriesGroup": return "MASTER_SERIES_GROUP";
                case "OPStockInMainUnit": return prefix + "OP_STOCK_MAIN_UNIT";
                case "OPStockInAltUnit": return prefix + "OP_STOCK_ALT_UNIT";
                default: return prefix + ImportVchFieldCatalog.ToUpperSnake(member);
            }
        }

        /// <summary>Settable, non-indexed members of plain value types (text, numbers, dates, flags).</summary>
        internal static IReadOnlyList<PropertyInfo> ImportableMembers(Type dto)
        {
            return dto.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .Where(p =>
                {
                    var t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                    return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime);
                })
                .OrderBy(p => p.MetadataToken).ToList();
        }
    }
}
