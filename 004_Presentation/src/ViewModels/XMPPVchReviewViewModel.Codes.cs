using Controller.Services;

namespace Presentation.ViewModels
{
    public partial class frmXMPPVchReviewViewModel
    {
        private static class CommonConstants
        {
            /// <summary>
            /// How a reviewed voucher gets its final number, by its series' numbering type (enuNumType): a series
            /// numbered automatically gives the next number itself (AUTO); a manually numbered series needs the
            /// number typed in the review (TEMPORARY).
            /// </summary>
            internal static class ReconcileNumType
            {
                public const int AUTO = (int)enuNumType.Automatic;
                public const int TEMPORARY = (int)enuNumType.Manual;
            }
        }
    }
}
