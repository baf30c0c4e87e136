/*
 * Holds a nullable total, net amount and expense amount, plus the expense's name.
 */
namespace Controller.OCR
{
    public class OcrSummary
    {

        public decimal? Total { get; set; }
        public decimal? NetAmount { get; set; }
        public decimal? ExpenseAmount { get; set; }
        public string ExpenseName { get; set; }
    }
}
