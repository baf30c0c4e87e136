using System.Collections.Generic;

namespace Controller.Reports.ReportRegistry
{
    /// <summary>
    /// Format settings the report option screens read from a format (frmRepOptions, frmRepOptionsDialog):
    /// whether it prints in a proportional font, and options shown in addition to the screen's own.
    /// </summary>
    public partial class ReportFormatOption
    {
        /// <summary>The format prints in a proportional font (switches RepOptionsDTO.ProportionalFont on).</summary>
        public bool ProportionalFont { get; set; }

        /// <summary>Option ids added to the current options when the format has no Options list of its own.</summary>
        public List<int> AdditionalOptions { get; set; }
    }
}
