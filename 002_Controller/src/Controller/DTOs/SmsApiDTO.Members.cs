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
        public double messageParameterValue { get; set; }
        public string mobileParameter { get; set; }
        public double mobileParameterValue { get; set; }
        public int noOfOthersParameter { get; set; }
        public int numberLength { get; set; }
        public string parameterInfo { get; set; }
        public string port { get; set; }
        public string prefix { get; set; }
        public object pwd { get; set; }
        public bool removeLineFeed { get; set; }
        public string senderId { get; set; }
        public long uid { get; set; }
        public int uploadFileToServer { get; set; }
        public bool usingProxy { get; set; }
    }
}
