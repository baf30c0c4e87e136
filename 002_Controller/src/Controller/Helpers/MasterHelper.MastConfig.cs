using System;
using System.Collections.Generic;
using Controller.Constants;
using Controller.DTOs;

namespace Controller.Helpers
{
    /// <summary>
    /// Names and codes of the master configuration screen (Config_Mast / MastConfigViewModel):
    /// - what the master lists show (NATypeConstants: 0 name and alias, 1 name only, 2 alias only);
    /// - optional field types, as the optional fields screen reads them (1 text, 5 number, 6 date, 7 Y/N);
    /// - the additional information shown while selecting a master, by CompSettings' ADDN_INFO_* codes of accounts
    ///   (master type 2), items (6), employees (27) and contacts (36); code n is the n-th name of the type's list.
    /// </summary>
    public static partial class MasterHelper
    {
        private static readonly string[] NATypeNames = { "Name & Alias", "Name Only", "Alias Only" };

        public static string NATypeCode2Name(int code) => code >= NATypeConstants.NA_BOTH && code <= NATypeConstants.NA_ALIAS ? NATypeNames[code] : "";

        public static int NATypeName2Code(string name)
        {
            int i = Array.FindIndex(NATypeNames, n => string.Equals(n, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? NATypeConstants.NA_BOTH : i;
        }

        private static readonly Dictionary<int, string> OFTypeNames = new Dictionary<int, string> { { 1, "Text" }, { 5, "Numeric" }, { 6, "Date" }, { 7, "Y/N" } };

        public static string DataType2Name(int type) => OFTypeNames.TryGetValue(type, out var n) ? n : "Text";

        public static int Name2DataType(string name)
        {
            // The master configuration grid lists Y/N as "Yes/No".
            if (string.Equals((name ?? "").Trim(), "Yes/No", StringComparison.OrdinalIgnoreCase)) return 7;
            foreach (var kv in OFTypeNames)
                if (string.Equals(kv.Value, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) return kv.Key;
            return 1;
        }

        // In code order (ADDN_INFO_ACC_NAME_ALIAS = 1 .. ADDN_INFO_ACC_CATEGORY = 22).
        private static readonly string[] AccAddnInfo =
        {
            "Name/Alias", "Parent Group Name", "Parent Group Alias", "Optional Field 1", "Optional Field 2", "Current Balance",
            "Address 1", "Address 2", "Address 3", "Address 4", "Telephone No.", "Fax No.", "Mobile No.", "E-Mail",
            "Contact Person", "TIN", "LST No.", "CST No.", "Station", "Transport", "PAN No.", "Category"
        };

        // ADDN_INFO_ITEM_NAME_ALIAS = 1 .. ADDN_INFO_ITEM_CURRENT_STOCK_ALT = 17.
        private static readonly string[] ItemAddnInfo =
        {
            "Name/Alias", "Parent Group Name", "Parent Group Alias", "MRP", "Sales Price", "Optional Field 1", "Optional Field 2",
            "Current Stock", "Description 1", "Description 2", "Description 3", "Description 4", "HSN Code", "Tax %",
            "Category", "Purchase Price", "Current Stock (Alt. Unit)"
        };

        // ADDN_INFO_EMP_NAME_ALIAS = 1 .. ADDN_INFO_EMP_DOJ = 15.
        private static readonly string[] EmpAddnInfo =
        {
            "Name/Alias", "Parent Group Name", "Parent Group Alias", "Optional Field 1", "Optional Field 2",
            "Address 1", "Address 2", "Address 3", "Address 4", "Telephone No.", "Mobile No.", "Fax No.", "E-Mail",
            "Current Status", "Date of Joining"
        };

        // ADDN_INFO_CONT_NAME_ALIAS = 1 .. ADDN_INFO_CONT_ORGANISATION = 13.
        private static readonly string[] ContAddnInfo =
        {
            "Name/Alias", "Parent Group Name", "Parent Group Alias", "Optional Field 1", "Optional Field 2",
            "Address 1", "Address 2", "Address 3", "Telephone No.", "Fax No.", "Mobile No.", "E-Mail", "Organisation"
        };

        private static string[] addnInfoNames(int masterType)
        {
            switch (masterType)
            {
                case MasterConstants.ACC_MAST: return AccAddnInfo;
                case MasterConstants.ITEM_MAST: return ItemAddnInfo;
                case MasterConstants.EMPLOYEE_MAST: return EmpAddnInfo;
                case MasterConstants.CONTACT_MAST: return ContAddnInfo;
                default: return new string[0];
            }
        }

        public static List<string> GetAddnInfoOptions(int masterType) => new List<string>(addnInfoNames(masterType));

        /// <summary>The name of the code; "" for 0 or a code the master type does not have.</summary>
        public static string AddnInfoNum2Str(int masterType, int code)
        {
            var names = addnInfoNames(masterType);
            return code >= 1 && code <= names.Length ? names[code - 1] : "";
        }

        /// <summary>The code of the name; 0 when the master type has no such item.</summary>
        public static int AddnInfoStr2Num(int masterType, string name)
            => Array.FindIndex(addnInfoNames(masterType), n => string.Equals(n, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase)) + 1;
    }
}
