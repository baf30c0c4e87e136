/*
 * Gathers one print request: the data rows, the copy count, the company, the form name and
 * folders, output file naming, the printing user, and screen options such as printer, DPI and
 * labels to skip. The lists are non-generic IList, so they accept any element type and readers
 * must cast each item. No member has an initializer, so lists and strings start null and numbers
 * start at zero.
 */
using System.Collections.Generic;

namespace Domain.DTOs
{
    public class BCPrintRequestDTO
    {
        public System.Collections.IList DataList { get; set; }
        public int NoOfCopies { get; set; }
        public int CompanyId { get; set; }
        public string FormName { get; set; }
        public string FormsPathName { get; set; }
        public string OutputFileName { get; set; }
        public string OutputFilesPath { get; set; }
        public int PrintingUserLoginSno { get; set; }
        public bool KeepInSingleFile { get; set; }
        public System.Collections.IList ControlsMasterForVch { get; set; }

        // Members the screens read and write by these names.
        public System.Collections.IList BCDataDtoList { get; set; }
        public string FilePath { get; set; }
        public string FormatName { get; set; }
        public bool IsThermalPrinter { get; set; }
        public System.Collections.IList ItemList { get; set; }
        public int LabelsToSkip { get; set; }
        public string PriceCategory { get; set; }
        public int PrinterDpi { get; set; }
        public string PrinterName { get; set; }
    }
}
