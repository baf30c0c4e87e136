/*
 * Defines four overwrite-prompt answers and the prompt context: vch type, series, number, date,
 * party, and position out of a total.
 */
using System;

namespace Controller.Services
{
    public enum OverwriteChoice
    {
        /// <summary>
        /// Numbering starts at 1, so the default OverwriteChoice value of 0 matches no named
        /// member.
        /// </summary>
        Overwrite = 1,
        OverwriteAll,
        Skip,
        SkipAllRemaining
    }

    public partial class OverwritePromptContext
    {
        private int vchType;
        private string seriesName;
        private string vchNo;
        private DateTime vchDate;
        private string partyName;
        private int currentIndex;
        private int totalCount;
    }
}
