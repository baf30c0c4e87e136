/*
 * Groups whole-number page geometry: two label heights and one for each of two pages, two body
 * widths, four margins, the gap between pages, and the page size, in an unstated unit with no
 * check that the margins fit the page.
 */
namespace Domain.DTOs
{
    public class BodySizeInfoDTO
    {
        public int LabelHeight  { get; set; }
        public int LabelHeight2 { get; set; }
        public int Page1LabelHeight { get; set; }
        public int Page2LabelHeight { get; set; }
        public int BodyWidth { get; set; }
        public int BodyWidth2 { get; set; }
        public int TopMargin { get; set; }
        public int BottomMargin { get; set; }
        public int RightMargin { get; set; }
        public int LeftMargin { get; set; }
        public int PageGap { get; set; }
        public int PageWidth { get; set; }
        public int PageHeight { get; set; }
    }
}
