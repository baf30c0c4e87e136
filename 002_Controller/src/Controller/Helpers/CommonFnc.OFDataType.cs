using System;

namespace Controller.Helpers
{
    /// <summary>
    /// Data types of optional fields, by the codes of MasterHelper's optional-field type names
    /// (1 text, 5 numeric, 6 date, 7 Y/N): a text field (Numeric here, the alphanumeric entry) may keep a
    /// master list of its values, a number field (DecimalNo) has decimal places. None is no valid type.
    /// </summary>
    public enum DataType
    {
        None = 0,
        Numeric = 1,
        DecimalNo = 5,
        Date = 6,
        YesNo = 7
    }

    /// <summary>How the value of a text optional field is entered: freely, or from its master list.</summary>
    public enum VoucherSubDetails
    {
        None = 0,
        FreeEntry = 1,
        ListEntry = 2
    }

    public static partial class CommonFnc
    {
        /// <summary>The optional-field type name of a data type code.</summary>
        public static string dataType2Name(int dataType) => MasterHelper.DataType2Name(dataType);

        /// <summary>The data type code of an optional-field type name; 0 (DataType.None) for a name that is no type.</summary>
        public static int name2DataType(string name)
        {
            int code = MasterHelper.Name2DataType(name);
            return string.Equals(MasterHelper.DataType2Name(code), (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase) ? code : (int)DataType.None;
        }
    }
}
