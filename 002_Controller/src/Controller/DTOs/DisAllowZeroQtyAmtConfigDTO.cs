/*
 * Holds fifteen switches, each tagged by a single letter and false by default: thirteen
 * DisAllowZeroQtyFor flags and two DisAllowZeroAmtFor flags. Nothing is disallowed until a switch
 * is set.
 */
namespace Controller.DTOs
{
    public partial class DisAllowZeroQtyAmtConfigDTO
    {
        public bool DisAllowZeroQtyForW { get; set; }
        public bool DisAllowZeroQtyForR { get; set; }
        public bool DisAllowZeroQtyForB { get; set; }
        public bool DisAllowZeroQtyForI { get; set; }
        /// <summary>
        /// DisAllowZeroAmtForW and, further down, DisAllowZeroAmtForR are the only amount flags and
        /// sit among the quantity ones.
        /// </summary>
        public bool DisAllowZeroAmtForW { get; set; }
        public bool DisAllowZeroQtyForJ { get; set; }
        public bool DisAllowZeroQtyForC { get; set; }
        public bool DisAllowZeroQtyForY { get; set; }
        public bool DisAllowZeroQtyForQ { get; set; }
        public bool DisAllowZeroQtyForZ { get; set; }
        public bool DisAllowZeroQtyForX { get; set; }
        public bool DisAllowZeroQtyForV { get; set; }
        public bool DisAllowZeroQtyForF { get; set; }
        public bool DisAllowZeroAmtForR { get; set; }
        public bool DisAllowZeroQtyForS { get; set; }
    }
}
