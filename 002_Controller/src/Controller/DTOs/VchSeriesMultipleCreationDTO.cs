/*
 * Options for creating several series at once: which periods to use, whether to cover all periods
 * or all VchTypes, and range and interval bounds.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class VchSeriesMultipleCreationDTO
    {
        public List<int> AccessiblePeriods { get; set; }

        public bool CreateInAllPeriods { get; set; }
        public bool CreateInAllVoucherTypes { get; set; }

        /// <summary>
        /// Ranges and intervals are strings, so this class does no parsing or range checks on them.
        /// </summary>
        public string MultipleCreationStartRange { get; set; }

        public string MultipleCreationEndRange { get; set; }

        public string MultipleCreationStartInterval { get; set; }

        public string MultipleCreationEndInterval { get; set; }

        public string MultipleCreationVchClassRange { get; set; }

        public string MultipleCreationVchClassInterval { get; set; }
    }
}
