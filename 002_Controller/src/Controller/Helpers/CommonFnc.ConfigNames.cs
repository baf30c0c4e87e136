using System;
using Controller.Constants;
using Controller.Services;

namespace Controller.Helpers
{
    // Code <-> display name of the company configuration choices (general, TDS and brokerage pages),
    // in the order and spelling of the lists those pages offer.
    public static partial class CommonFnc
    {
        private static readonly string[] DateFormatNames = { "DD/MM/YYYY", "MM/DD/YYYY" };
        private static readonly string[] TimeFormatNames = { "12 Hours", "24 Hours" };
        private static readonly string[] TdsRoundOffTypeNames = { "Upper Limit", "Lower Limit", "Automatic" };
        private static readonly string[] BrokerageModeNames = { "Percentage", "Lumpsum Amount", "Per Main Qty.", "Per Alt.Qty.", "Per Pack.Qty." };

        private static string code2Name(string[] names, int code, int firstCode) => code >= firstCode && code - firstCode < names.Length ? names[code - firstCode] : names[0];

        private static int name2Code(string[] names, string name, int firstCode)
        {
            int i = Array.FindIndex(names, n => string.Equals(n, (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            return (i < 0 ? 0 : i) + firstCode;
        }

        /// <summary>Date format: 1 day first, 2 month first (as formatDate reads CompSettings.DateFormat).</summary>
        public static string dateFormatCode2Name(int code) => code2Name(DateFormatNames, code, 1);
        public static int dateFormatName2Code(string name) => name2Code(DateFormatNames, name, 1);

        /// <summary>Time format: 1 twelve-hour, 2 twenty-four-hour clock.</summary>
        public static string timeFormatCode2Name(int code) => code2Name(TimeFormatNames, code, 1);
        public static int timeFormatName2Code(string name) => name2Code(TimeFormatNames, name, 1);

        /// <summary>TDS payer (deductor) category: TDSService's deductee categories, numbered from 1; "" for 0.</summary>
        public static string tdsPayerCategoryCode2Name(int code) => new TDSService().tdsDeducteeCatNo2Name((short)code);
        public static int tdsPayerCategoryName2Code(string name) => new TDSService().tdsDeducteeCatName2No(name);

        /// <summary>TDS address state: TDSService's state list, numbered from 1; "" for 0 or an unknown code.</summary>
        public static string tdsStateCode2Name(int code)
        {
            var states = new TDSService().getTDSStateList();
            return code >= 1 && code <= states.Count ? states[code - 1] : "";
        }

        public static int tdsStateName2Code(string name)
        {
            if (string.IsNullOrWhiteSpace(name)) return 0;
            return new TDSService().getTDSStateList().FindIndex(s => string.Equals(s, name.Trim(), StringComparison.OrdinalIgnoreCase)) + 1;
        }

        /// <summary>TDS round-off basis as TDSService.getTDSAmtRoundedOff reads it: 1 upper, 2 lower, 3 automatic (nearest).</summary>
        public static int tdsRoundOffTypeName2Code(string name) => name2Code(TdsRoundOffTypeNames, string.IsNullOrWhiteSpace(name) ? "Automatic" : name, 1);
        public static string tdsRoundOffTypeCode2Name(int code) => code == 0 ? "Automatic" : code2Name(TdsRoundOffTypeNames, code, 1);

        /// <summary>Where the default commission is picked from: 0 broker master, 1 party (voucher level) or item (item level) master, 2 as specified.</summary>
        public static string defaultBrokerageSpecifiedAtCode2Name(int code)
        {
            switch (code)
            {
                case 1: return CompSettings.BrokerageLevel == 0 ? "Party Master" : "Item Master";
                case 2: return "As Specified";
                default: return "Broker Master";
            }
        }

        public static int defaultBrokerageSpecifiedAtName2Code(string name)
        {
            switch ((name ?? "").Trim())
            {
                case "Party Master":
                case "Item Master": return 1;
                case "As Specified": return 2;
                default: return 0;
            }
        }

        /// <summary>Commission mode: 0 percentage, 1 lump sum, 2 per main, 3 per alternate, 4 per packaging quantity.</summary>
        public static string brokerageModeCode2Name(int code) => code2Name(BrokerageModeNames, code, 0);
        public static int brokerageModeMode2Code(string name) => name2Code(BrokerageModeNames, name, 0);
    }
}
