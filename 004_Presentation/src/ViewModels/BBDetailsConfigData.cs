/*
 * Holds amount, reference-count, gap-day and rounding settings as plain settable properties, with
 * no checks or links between them.
 */
using Controller.Helpers;
using Controller.Services;
using Microsoft.VisualBasic;

namespace Presentation.ViewModels
{
    #region MOVED BILLWISE SETTINGS TO SEPARATE WINDOW

    public class BBDetailsConfigData
    {
        public decimal TotalAmount { get; set; }
        public string AmountType { get; set; }
        public bool PickFullRefAmount { get; set; }
        public bool SplitRef { get; set; }
        /// <summary>
        /// Not checked here, so zero or negative counts are stored as given.
        /// </summary>
        public int NoOfRefs { get; set; }
        public string Basis { get; set; }
        public int GapDays { get; set; }
        public bool RoundOff { get; set; }
    }

    #endregion


}
