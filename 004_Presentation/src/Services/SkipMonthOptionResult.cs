/*
 * Holds the answers from PopupService.ShowSkipMonthOption. EntryDone is set only by OK, and
 * SkipMonthPos is the selected index plus one.
 */
namespace Presentation.Services
{
    public class SkipMonthOptionResult
    {
        public bool EntryDone { get; set; }

        public long VchSeriesGrpCode { get; set; }

        public int SkipMonthPos { get; set; } = 1;

        public string SkipMonthStr { get; set; } = "";

        public string FilingFrequency { get; set; } = "";

        public string VchSeriesGrpName { get; set; } = "";
    }
}
