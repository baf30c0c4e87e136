/*
 * Describes an SMS gateway setup: endpoint URLs and ports, a key or password string, parameter
 * sets for each purpose, and web-port and WhattsUP sending settings. Each SmsApiParameterDTO holds
 * one parameter as a description, a value and a source flag.
 */
namespace Controller.DTOs
{
    public partial class SmsApiDTO
    {
        public string apiName { get; set; }
        public int smsLength { get; set; }
        public string smsApi { get; set; }
        public string ApiUrl { get; set; }
        public string ApikeyPassword { get; set; }
        public int ApiPortNo { get; set; }
        /// <summary>
        /// BalanceOrIbalanceParam, BirthDayParam and BulkMessageParam each hold a single parameter
        /// object and start null. OtherParams holds any further parameters as an array, which is
        /// also null until assigned.
        /// </summary>
        public SmsApiParameterDTO BalanceOrIbalanceParam { get; set; }
        public SmsApiParameterDTO BirthDayParam { get; set; }
        public SmsApiParameterDTO BulkMessageParam { get; set; }
        public string Description { get; set; }
        public string F_GetBalance_AppURL { get; set; }
        public string F_SendBulkMessage_AppURL { get; set; }
        public string F_SendMessage_AppURL { get; set; }
        public SmsApiParameterDTO[] OtherParams { get; set; }
        public bool ShowVoucherFormat { get; set; }
        public string SqlDataQuery { get; set; }
        public string VchNarrationSmsCode { get; set; }
        /// <summary>
        /// F_WhattsAppPortNo and WhattsUP_PortNo are separate ints, and nothing here keeps them
        /// equal. F_WebPortNo likewise stands apart from the WebPort settings.
        /// </summary>
        public int F_WebPortNo { get; set; }
        public int F_WhattsAppPortNo { get; set; }
        public int WhattsUP_PortNo { get; set; }
        public string WhattsUP_SendMessageAppURL { get; set; }
        public bool WhattsUP_SendMessageApi { get; set; }
        public bool WebPort_SendMessageApi { get; set; }
        public int WebPort_TimeOut { get; set; }
        public string WebPort_AuthApp_Url { get; set; }
        public string WebPort_CheckBal_AppByUrl { get; set; }
        public string WebPort_SendMessage_AppByURL { get; set; }
        public bool WebPort_UseAuth { get; set; }
    }

    public class SmsApiParameterDTO
    {
        public string F_Description { get; set; }
        public string F_Value { get; set; }
        public bool F_ValueSource { get; set; }
    }
}
