// More of what the engine's stand-in reads from what the program keeps (see ProgramData.cs): the answers a user's job
// takes from the engine about the program's own data (series, masters, stock, freezing, users, names), handed in by
// InfrastructureInitializer. None set: the empty answer.
using System;

namespace BusyEngine
{
    public static partial class ProgramData
    {
        /// <summary>The code of the voucher series of the name for the voucher type: the existing one, else the one made now; 0 when none could be made.</summary>
        public static Func<string, int, int> SaveVchSeries;
        /// <summary>The codes of the masters of the type under the group (every one of the type for group 0), by code.</summary>
        public static Func<int, long, System.Collections.Generic.IEnumerable<long>> MasterCodes;
        /// <summary>The code of the first master (lowest code) of the type; 0 when there is none.</summary>
        public static Func<int, long> FirstMasterCode;
        /// <summary>The closing stock at the end of the financial month by the gross-profit ratio (per cent).</summary>
        public static Func<double, int, double> ClosingStockWithGPRatio;
        /// <summary>Whether the closing stock of the stock account is frozen for the financial month (1-12).</summary>
        public static Func<int, int, bool> ClosingStockFrozen;
        /// <summary>The company's data freeze: whether data is frozen, up to when, and how (the FreezeType's number).</summary>
        public static Func<(bool Freezed, DateTime Date, int Type)> DataFreeze;
        /// <summary>The rows of a query the program answers from what it keeps, as a recordset; null for any other query.</summary>
        public static Func<string, object> Recordset;
        /// <summary>Runs a statement on the company's data; the rows it changed.</summary>
        public static Func<string, int> ExecuteStatement;
        /// <summary>
        /// The stock of an item in a material centre up to the end of the date, leaving out the voucher of the code (0: none):
        /// the main-unit quantity and the alternate-unit one.
        /// </summary>
        public static Func<long, long, DateTime, long, (double Main, double Alt)> ItemMCStock;
        /// <summary>The name of the main unit of the item of the name; empty when none.</summary>
        public static Func<string, string> ItemMainUnitName;
        /// <summary>The names of a master type, of a voucher type, of a month (1-12) and of a conversion factor type.</summary>
        public static Func<int, string> MasterTypeName, VchTypeName, MonthName, ConversionTypeName;
        /// <summary>The company's super user.</summary>
        public static Func<string> SuperUserName;
    }
}
