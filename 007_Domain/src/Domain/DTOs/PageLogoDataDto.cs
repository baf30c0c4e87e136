/*
 * Places an item named by Identifier on a page: its height, width, top and left position as
 * doubles, plus its page number and the page count.
 */
namespace Domain.DTOs
{
    public class PageLogoDataDto
    {
        public string Identifier { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public int PageCount { get; set; }
        public int PageNo { get; set; }
        public double Top { get; set; }
        public double Left { get; set; }
    }
}
