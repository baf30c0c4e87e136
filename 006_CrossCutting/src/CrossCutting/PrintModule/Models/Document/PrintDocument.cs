/*
 * A document as header, body and footer line lists plus page settings. The lists start null until
 * assigned, and LinesPerPage and PageWidthInches start at zero.
 */
using System.Collections.Generic;

namespace CrossCutting.PrintModule.Models.Document
{
    public class PrintDocument
    {
        public System.Collections.Generic.List<DocumentLine> HeaderLines { get; set; }
        public System.Collections.Generic.List<DocumentLine> BodyLines { get; set; }
        public System.Collections.Generic.List<DocumentLine> FooterLines { get; set; }
        public int LinesPerPage { get; set; }
        public string DocumentName { get; set; }
        public double PageWidthInches { get; set; }
    }
}
