/*
 * Flat set of Vch fields: type, series, number and subtype, the Vch date and financial-period end
 * date, and bool flags for year, upload and locks. Every member is a plain auto-property with no
 * checks.
 */
namespace Controller.DTOs
{
    public partial class VchDet2ExportDTO
    {
        public int VchType { get; set; }
        public long AutoVoucher { get; set; }
        public bool FYear { get; set; }
        public bool UpLd { get; set; }
        /// <summary>
        /// This DateTime is non-nullable, so an unset value reads as DateTime.MinValue rather than
        /// null.
        /// </summary>
        public System.DateTime VchDt { get; set; }
        public System.DateTime FinPrdEndDt { get; set; }
        public bool FinPrdStYear { get; set; }
        public bool IsYearLocked { get; set; }
        public bool FinPrdIsLocked { get; set; }
        public int VchSeries { get; set; }
        public long VchNumber { get; set; }
        public int VchSubType { get; set; }
        public bool IsBook { get; set; }
        public bool IsFinTrns { get; set; }
    }
}
