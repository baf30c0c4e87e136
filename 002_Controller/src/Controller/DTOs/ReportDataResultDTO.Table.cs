using System.Data;

namespace Controller.DTOs
{
    public partial class ReportDataResultDTO
    {
        /// <summary>The rows in table form, one column per field of FieldsInfo (what the report grid shows).</summary>
        public DataTable DataTable { get => Values; set => Values = value; }

        /// <summary>Title of the report run (the options' report title or caption).</summary>
        public string ReportTitle { get; set; }
    }
}
