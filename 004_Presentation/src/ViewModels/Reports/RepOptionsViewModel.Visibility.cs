namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel
    {
        /// <summary>
        /// Called by wireGSTR3BInterestDetailsVisibility: the interest detail
        /// fields of the GSTR-3B reports (amounts 201/202, rate 203, option 211) are shown only while
        /// the interest checkbox (407) is ticked. Missing controls are skipped.
        /// </summary>
        private void updateGSTR3BInterestDetailsVisibility(RepOptionControlInfo interestCheck, RepOptionControlInfo amt1, RepOptionControlInfo amt2, RepOptionControlInfo rate, RepOptionControlInfo doubleWoZero)
        {
            bool show = interestCheck?.BoolValue ?? false;
            if (amt1 != null) amt1.IsVisible = show;
            if (amt2 != null) amt2.IsVisible = show;
            if (rate != null) rate.IsVisible = show;
            if (doubleWoZero != null) doubleWoZero.IsVisible = show;
        }
    }
}
