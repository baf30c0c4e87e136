/*
 * Print-copy options: flags and captions for a duplicate, a triplicate and an extra copy, plus a
 * copy count.
 */
namespace Domain.DTOs
{
    public class AdditionalPrintingOptionsDto
    {
        private bool printDuplicate;
        private bool printTriplicate;
        private bool printExtraCopy;
        private string duplicateCaption;
        private string triplicateCaption;
        private string extraCopyCaption;
        private int copyCount;
    }
}
