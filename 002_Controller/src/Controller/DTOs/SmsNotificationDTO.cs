/*
 * Holds SMS notification settings. DailyLimit and the type and mode selectors are plain ints, so
 * the class enforces no range and no set of valid codes.
 */
namespace Controller.DTOs
{
    public partial class SmsNotificationDTO
    {
        public bool AutoSpeechToTextRecognition { get; set; }
        public int DailyLimit { get; set; }
        public int DefaultApiType { get; set; }
        public int DefaultSmsType { get; set; }
        public string InstallationDevice { get; set; }
        public string OperatorName { get; set; }
        public string SenderName { get; set; }
        public int SMSCommunicationMode { get; set; }
    }
}
