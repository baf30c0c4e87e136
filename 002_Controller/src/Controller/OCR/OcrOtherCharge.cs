/*
 * A named charge whose value is a nullable decimal.
 */
namespace Controller.OCR
{
    public class OcrOtherCharge
    {

        public string Name { get; set; }
        public decimal? Value { get; set; }

    }
}
