/*
 * Declares the column-mapping records and constants behind spreadsheet imports. A bank-feed entry
 * pairs a bank column with a mapped field. The ImportVch and bank-statement format fields each tie
 * a column index to a field id, name and caption, and the statement variant adds a format string.
 * An ApiClient instance serves remote calls, and NPOI, HTTP and JSON namespaces are imported for
 * workbook and request work.
 */
using System.Net.Http;
using CrossCutting.API.Http.Classes;
using Domain.DTOs;
using Newtonsoft.Json;
using NPOI.SS.UserModel;
using NPOI.SS.UserModel.Charts;
using NPOI.SS.Util;
using NPOI.XSSF.Streaming;
using NPOI.XSSF.UserModel;
using Controller.Helpers;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        public class BankFeedMappingEntry
        {
            private string bankColumn;
            private string mappedField;
        }

        public partial class ImportVchFormatField
        {
            private int columnIndex;
            private int fieldId;
            private string fieldName;
            private string caption;
        }

        public partial class ImportBankStatementFormatField
        {
            private int columnIndex;
            private int fieldId;
            private string fieldName;
            private string caption;
            /// <summary>
            /// Only the bank-statement variant carries a format string; ImportVchFormatField has
            /// none.
            /// </summary>
            private string format;
        }

        private readonly ApiClient apiClient;

        private const int DefaultColumnWidth = 172;

        /// <summary>
        /// Thirty-seven fixed keys. ImportFieldKeyCount holds the same 37 as a separate constant,
        /// so editing this array leaves that count stale unless it is updated too.
        /// </summary>
        private static readonly string[] importFieldKeys = new string[37]
        {
            "Contraction12001", "Contraction8001", "Contraction2001", "Contraction0401", "Contraction16001", "Contraction32801", "Seal40H01", "Contraction1201", "Seal45H01", "Subtract1401",
            "Contraction24001", "Contraction2401", "Contraction4001", "Seal40C01", "Contraction96001", "Seal20C01", "Seal22C01", "Contraction128001", "Contraction48001", "Contraction28001",
            "Contraction4801", "Contraction20001", "Contraction10001", "Stuff1401", "Contraction8801", "Seal45C01", "Contraction6401", "Contraction88001", "GstCommonName001", "Address12001",
            "Address12201", "Location1201", "Location1401", "Station1501", "Address10101", "Station0601", "Address0601"
        };

        private const int ImportFieldKeyCount = 37;

        /// <summary>
        /// Set to 41, four more than the 37 field keys.
        /// </summary>
        private const int ImportColumnCount = 41;
    }
}
