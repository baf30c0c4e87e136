using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.DTOs;

namespace Controller.Helpers
{
    /// <summary>
    /// The importable account fields: the settable plain members of AccountDTO (what AccountService.createAccount saves),
    /// named as ItemFieldDefinitions.FieldName gives with ACC_ (Name -> ACC_NAME, ParentGroup -> ACC_GROUP); Code is the
    /// member's place. IsDefault marks the name.
    /// </summary>
    public static partial class AccountFieldDefinitions
    {
        internal static readonly IReadOnlyList<PropertyInfo> Members = ItemFieldDefinitions.ImportableMembers(typeof(AccountDTO));

        static AccountFieldDefinitions()
        {
            All = Members.Select((p, i) => (ItemFieldDefinitions.FieldName("ACC_", p.Name), i, p.Name == "Name")).ToList();
        }

        public static IReadOnlyList<string> ImportableNames
        {
            get { return _names ?? (_names = All.Select(f => f.Name).ToList()); }
        }

        /// <summary>The AccountDTO member a field name is written to; null for an unknown name.</summary>
        public static PropertyInfo MemberOf(string fieldName)
        {
            if (_aliasMap == null) _aliasMap = All.ToDictionary(f => f.Name, f => f.Code, StringComparer.OrdinalIgnoreCase);
            return fieldName != null && _aliasMap.TryGetValue(fieldName.Trim(), out int n) ? Members[n] : null;
        }
    }
}
