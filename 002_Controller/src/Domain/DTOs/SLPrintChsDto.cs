/*
 * Sub-ledger print choices: switches for sub-ledger, amount and same-line printing, and integers
 * for column, width, font size, max lines, separator and alignment.
 */
namespace Domain.DTOs
{
    public class SLPrintChsDto
    {
        private bool printSubLedger;
        private bool printAmount;
        private bool printInSameLine;
        private int columnNo;
        private int width;
        private int fontSize;
        private int maxLines;
        private int separatorType;
        private int alignment;
    }
}
