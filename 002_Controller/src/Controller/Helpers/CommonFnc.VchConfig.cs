using System;
using Controller.Constants;
using Controller.DTOs;
using Newtonsoft.Json;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Option lists of a voucher series' configuration (FrmVchConfigChild), stored in VchConfigDTO
        // and POSVchConfigDTO by their position in the screen's list (as BillingShipping reads the key
        // field: 0 name, 1 mobile, 2 e-mail).
        private static readonly string[] BillingDetForNames = { "All Parties", "Only Cash/Bank" };
        private static readonly string[] KeyFieldNames = { "Party Name", "Mobile No.", "Email ID" };
        private static readonly string[] GstConfigRepBasisNames = { "Ask in Voucher", "As per party master", "Billing/Shipping Details" };
        private static readonly string[] ConsignmentTypeNames = { "No", "Yes" };
        // Default date of a new voucher: 0 the last voucher's date, 1 today (the voucher screens
        // take DefaultDateType 1 as today).
        private static readonly string[] DefaultDateNames = { "Last Vch.Date", "System Date" };
        // Where a scheme is applied: 0 on each row, 1 on the consolidated items (frmCheckScheme
        // reads SchemeConsideredAt 1 as consolidated).
        private static readonly string[] SchemeConsiderNames = { "Row Level", "Consolidate" };

        private static string listName(string[] names, int value)
            => value >= 0 && value < names.Length ? names[value] : names[0];

        private static int listIndex(string[] names, string name)
        {
            int i = Array.FindIndex(names, n => string.Equals(n, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            return i < 0 ? 0 : i;
        }

        public static string billingDetForNo2Str(int value) => listName(BillingDetForNames, value);
        public static int billingDetForStr2No(string name) => listIndex(BillingDetForNames, name);

        public static string keyFieldType2Str(int value) => listName(KeyFieldNames, value);
        public static int keyFieldStr2Type(string name) => listIndex(KeyFieldNames, name);

        public static string gSTConfigRepBasisType2Str(int value) => listName(GstConfigRepBasisNames, value);
        public static int gSTConfigRepBasisStr2Type(string name) => listIndex(GstConfigRepBasisNames, name);

        public static string consignmentTypeMode2Str(int value) => listName(ConsignmentTypeNames, value);
        public static int consignmentTypeStr2Mode(string name) => listIndex(ConsignmentTypeNames, name);

        public static string dateType2Str(int value) => listName(DefaultDateNames, value);
        public static int dateStr2Type(string name) => listIndex(DefaultDateNames, name);

        /// <summary>The POS configuration keeps its default date in the same codes.</summary>
        public static string posDateType2Str(int value) => dateType2Str(value);
        public static int posDateStr2Type(string name) => dateStr2Type(name);

        public static string smConsiderType2Str(int value) => listName(SchemeConsiderNames, value);
        public static int smConsiderStr2Type(string name) => listIndex(SchemeConsiderNames, name);

        /// <summary>
        /// How the tran type is filled in the voucher (VchConfigDTO.TranTypeModeInVch) from the field
        /// type the screen shows: ModMain.fieldType's code; text it does not know is Variable.
        /// </summary>
        public static int tranTypeStr2Mode(string fieldTypeText)
        {
            switch ((fieldTypeText ?? "").Trim())
            {
                case "Fixed": return (int)ModMain.fieldType.fixedType;
                case "Semi-Variable": return (int)ModMain.fieldType.semiVariableType;
                default: return (int)ModMain.fieldType.variableType;
            }
        }

        /// <summary>The voucher configuration as JSON: the payload queued for cloud sync after it is saved.</summary>
        public static string GetVchConfigJSON(VchConfigDTO dto) => JsonConvert.SerializeObject(dto);
    }
}
