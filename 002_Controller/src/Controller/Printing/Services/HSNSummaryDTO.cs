/*
 * Holds one line of an HSN summary in private fields: HSN code, serial number, description,
 * quantity and unit, taxable and discount amounts, tax rate, CGST, SGST, cess amount and rate,
 * plus eight spare text fields.
 */
namespace Controller.Printing.Services
{
    public class HSNSummaryDTO
    {
        private double taxablAmt;
        private string hsnCode;
        private int slNo;
        private double discAmt;
        private string description;
        private double qty;
        private double taxPer;
        private double cgstAmt;
        private double sgstAmt;
        private string unitName;
        private string field1;
        private double cessAmt;
        private double cessPer;
        private double priceLVal;
        private string field2;
        private string field3;
        private string field4;
        private string field5;
        private string field6;
        private string field7;
        private string field8;
    }
}
