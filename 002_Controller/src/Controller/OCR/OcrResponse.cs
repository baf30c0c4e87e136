/*
 * Has the same status and message shape as OcrRefreshResponse, but its data is OcrResponseData.
 */
namespace Controller.OCR
{
    public class OcrResponse
    {
       public bool status { get; set; }
        public string message { get; set; }
        public OcrResponseData data { get; set; }

    }
}
