/*
 * Holds copy titles in two separate sets: TitleName1 to TitleName4 with a short row and column,
 * and the lower-case members the screens use, which hold five titles. No member reads another, so
 * setting title1 leaves TitleName1 unchanged, and the two sets must be filled separately.
 */
namespace Domain.DTOs
{
    public class CopyTitleDTO
    {     
        public string TitleName1 { get; set; }
        public string TitleName2 { get; set; }
        public string TitleName3 { get; set; }
        public string TitleName4 { get; set; }
        public string NA { get; set; }     
        public short TitleRow { get; set; }
        public short TitleColumn { get; set; }
        public int Sno { get; set; }
        public int CopyTitlePrintType { get; set; }

        // Members the screens read and write by these names.
        public int noOfCopies { get; set; }
        public int rectype { get; set; }
        public string title1 { get; set; }
        public string title2 { get; set; }
        public string title3 { get; set; }
        public string title4 { get; set; }
        public string title5 { get; set; }
        public int titleForNoOfCopies { get; set; }
        public short type { get; set; }
    }
}
