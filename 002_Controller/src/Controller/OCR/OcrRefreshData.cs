/*
 * Holds only an _id string and is the data part of OcrRefreshResponse.
 */
namespace Controller.OCR
{
    public class OcrRefreshData
    {
        public string _id { get; set; }
    }
}
