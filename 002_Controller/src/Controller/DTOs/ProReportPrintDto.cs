/*
 * Carries procedure and display names, a report code, template folder and file, two parameter and
 * caption pairs, a default sort key and a page line count kept as a string.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// Data transfer object for registering proRepPrint proc reports.
    /// </summary>
    public class ProReportPrintDto
    {
        public string ProcName { get; set; }
        public string DisplayName { get; set; }
        public string ReportCode { get; set; }
        public string TemplateFolder { get; set; }
        public string TemplateFileName { get; set; }
        public string Parameter1 { get; set; }
        public string Caption1 { get; set; }
        public string Parameter2 { get; set; }
        public string Caption2 { get; set; }
        public string DefaultSortKey { get; set; }
        public string ContinuousPageLineCount { get; set; }
    }
}
