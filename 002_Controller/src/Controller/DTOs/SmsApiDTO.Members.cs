using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SmsApiDTO members the program reads and sets.
    /// </summary>
    public partial class SmsApiDTO
    {
        public bool avoidDuplicateWhatsAppMsgs { get; set; }
        public int formattingChoice { get; set; }
        public string ipAddress { get; set; }
        public bool makeSeperateCall { get; set; }
        public string messageParameter { get; set; }
        public string messageParameterValue { get; set; }
        public string mobileParameter { get; set; }
        public string mobileParameterValue { get; set; }
        public int noOfOthersParameter { get; set; }
        public int numberLength { get; set; }
        public SmsParameterInfoDTO[] parameterInfo { get; set; } = { new SmsParameterInfoDTO(), new SmsParameterInfoDTO(), new SmsParameterInfoDTO() };
        public string port { get; set; }
        public string prefix { get; set; }
        public SmsParameterInfoDTO pwd { get; set; } = new SmsParameterInfoDTO();
        public bool removeLineFeed { get; set; }
        public SmsParameterInfoDTO senderId { get; set; } = new SmsParameterInfoDTO();
        public SmsParameterInfoDTO uid { get; set; } = new SmsParameterInfoDTO();
        public int uploadFileToServer { get; set; }
        public bool usingProxy { get; set; }
    }

    /// <summary>One named parameter of an SMS / WhatsApp API call (user id, password, sender id, other parameters).</summary>
    public class SmsParameterInfoDTO
    {
        public string parameterName { get; set; }
        public string parameterValue { get; set; }
        /// <summary>Whether the value may be changed when a message is sent.</summary>
        public bool changeAtRunTime { get; set; }
    }
}
