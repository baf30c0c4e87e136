/*
 * Holds transport details as plain strings, Distance included, so this class parses and validates
 * nothing.
 */
namespace Controller.OCR
{
    public class OcrTransport
    {

        public string VehNo {  get; set; }
        public string IrnNo {  get; set; }
        public string TransName {  get; set; }
        public string EWayBillNo {  get; set; }
        public string Distance {  get; set; }
        public string Lrda {  get; set; }
    }
}
