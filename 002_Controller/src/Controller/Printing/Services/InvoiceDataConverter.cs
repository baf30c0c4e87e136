/*
 * Gathers, as static members, the settings and working values for turning invoice data into
 * printed output: display formats, the paper format, page-width flags, number prefixes, print
 * switches and scratch totals. Every field is static, so all callers in the process share one set
 * of values. A value set while printing one invoice stays in place until some caller changes or
 * resets it.
 */
using System.Collections.Generic;
using Controller.DTOs;
using Domain.DTOs;
using Controller.Helpers;
using Controller.Services;
using Domain.Enums.Constants;
using Domain.Inx.Wheat.Constants;
using System.Drawing.Printing;
using System.Security.Cryptography;
using Domain.Enums;
using Domain.Inx.Wheat.Extensions;
using Controller.Interfaces;

namespace Controller.Printing.Services
{
    public static class InvoiceDataConverter
    {
        private const string NTAX_DISP_FAT = "0.00 %";
        private const string DISCOUNT_DISP_FAT = "0.00";
        private static double DISCOUNT_NON_BARCODE = 0;
        private static double DISCOUNT_ADJUSTED_NON_BARCODE_SCHEMES = 0;
        private const string F4_AMT_DIS_FORMAT = "";

        /// <summary>
        /// Public and mutable: it starts as Slips, and any caller may change it for every later use
        /// in the process.
        /// </summary>
        public static PaperFormat paperFormat = PaperFormat.Slips;
        public static bool supportsMultiLineFields;
        public static string orderNoCont;
        public static string challNoCont;
        public static string quotationNoCont;
        public static int repid;
        public static int accPrintStyle;
        /// <summary>
        /// A single list created once with the class; codes added to it stay across calls until
        /// something clears it.
        /// </summary>
        public static List<int> duplicateItemCodes = new();
        public const double ZERO_VAL = 1e-09;
        public static int accSortOrder;
        public static int hsnSummaryType;
        public static string titleForCopy;
        public static int vchtype;
        public static bool printZeroAmtItems;
        public static bool printZeroBS;
        public static bool printNonImpactBS;
        public static bool printPartyBalance;
        public static bool scriptContainsItemOptFields = false;
        private static double robValue = 0;
        /// <summary>
        /// Two separate flags, both false at start; setting one does not clear the other.
        /// </summary>
        public static bool is3Inch = false;
        public static bool is4Inch = false;
        public static string bodyItemScript;
        private static bool isReturn;
        public static int itemBody = 0;

        private class PrintLineEntry
        {
            private string retValue;
            private int aVal;
            private string rWord;
        }

        /// <summary>
        /// Six private rate and amount pairs, one pair each for IGST, CGST and SGST.
        /// </summary>
        private class AmountTotals { private double IGSTPer, IGSTAmt, CGSTPer, CGSTAmt, SGSTPer, SGSTAmt; }
    }
}
