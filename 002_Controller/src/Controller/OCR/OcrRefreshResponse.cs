/*
 * Holds a status flag, a message and an OcrRefreshData payload, using lowercase property names.
 */
namespace Controller.OCR
{
    public class OcrRefreshResponse
    {

         public bool status {  get; set; }
        public string message { get; set; }
        public OcrRefreshData data { get; set; }

    }
}
