/*
 * Maps one row of the GSTStatusDet table. It holds a Gstin, request and response JSON as raw text,
 * credential and token strings, return-period values and status timestamps, and each property
 * reads or writes its field directly. Every member is a string or a Nullable value type, so a new
 * instance holds null in each.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// The Table attribute fixes the mapped table name to GSTStatusDet. Renaming the class does not
    /// move the data, but editing this string does.
    /// </summary>
    [Table("GSTStatusDet")]
    public class GSTStatusDetEntity 
    {
        private string gstin;
        /// <summary>
        /// DataType is Nullable&lt;short&gt;, so null means no value, distinct from 0. Reading
        /// .Value while it is null throws InvalidOperationException.
        /// </summary>
        private Nullable<short> dataType;
        private string apiName;
        /// <summary>
        /// Token, the passwords and their Asp variants are plain strings that no member encodes,
        /// derives or checks. PasswordMD5 is assigned on its own rather than computed from
        /// PasswordAsp.
        /// </summary>
        private string token;
        private string gstinOfTaxpayers;
        private string gstinOfTaxpayer;
        private string gaUserName;
        private string gaPassword;
        /// <summary>
        /// RequestJson, ResponseJson and the other Json members are stored as raw text. Nothing
        /// here parses them, so malformed JSON is kept as given.
        /// </summary>
        private string requestJson;
        private string responseJson;
        private string status1;
        /// <summary>
        /// StatusValidTill is not compared with LastStatusChecked or LastStatusObtained inside the
        /// class, so any expiry check happens in the caller. Lifted comparisons involving a null
        /// value return false.
        /// </summary>
        private Nullable<DateTime> statusValidTill;
        private Nullable<DateTime> lastStatusChecked;
        private Nullable<DateTime> lastStatusObtained;
        private string api2Json;
        private string authJson;
        private string multipleGstinJson;
        /// <summary>
        /// ReturnType, ReturnYear, RetPeriod and Qtr are strings with no format rule.
        /// </summary>
        private string returnType;
        private string returnYear;
        private string retPeriod;
        private string qtr;
        private string json;
        private string arn;
        private string varn;
        /// <summary>
        /// Ocflag is three-state: true, false, or null when never set.
        /// </summary>
        private Nullable<bool> ocflag;
        /// <summary>
        /// The IsPressed members are Nullable&lt;short&gt;, so besides null they accept any short,
        /// not just 0 and 1.
        /// </summary>
        private Nullable<short> isPressed1;
        private Nullable<short> isPressed3;
        private Nullable<short> isPressed9;
        private Nullable<short> isPressed4;
        private string addressToBeVerified;
        private string verifiedAddress;
        private string tokenAsp;
        private string usernameAsp;
        private string passwordAsp;
        private string passwordMD5;
        private string csoReason;
        private string transactionDet;

        // Public properties over the fields above, for EF and the repositories.
        public string Gstin { get => gstin; set => gstin = value; }
        public Nullable<short> DataType { get => dataType; set => dataType = value; }
        public string ApiName { get => apiName; set => apiName = value; }
        public string Token { get => token; set => token = value; }
        public string GstinOfTaxpayers { get => gstinOfTaxpayers; set => gstinOfTaxpayers = value; }
        public string GstinOfTaxpayer { get => gstinOfTaxpayer; set => gstinOfTaxpayer = value; }
        public string GaUserName { get => gaUserName; set => gaUserName = value; }
        public string GaPassword { get => gaPassword; set => gaPassword = value; }
        public string RequestJson { get => requestJson; set => requestJson = value; }
        public string ResponseJson { get => responseJson; set => responseJson = value; }
        public string Status1 { get => status1; set => status1 = value; }
        public Nullable<DateTime> StatusValidTill { get => statusValidTill; set => statusValidTill = value; }
        public Nullable<DateTime> LastStatusChecked { get => lastStatusChecked; set => lastStatusChecked = value; }
        public Nullable<DateTime> LastStatusObtained { get => lastStatusObtained; set => lastStatusObtained = value; }
        public string Api2Json { get => api2Json; set => api2Json = value; }
        public string AuthJson { get => authJson; set => authJson = value; }
        public string MultipleGstinJson { get => multipleGstinJson; set => multipleGstinJson = value; }
        public string ReturnType { get => returnType; set => returnType = value; }
        public string ReturnYear { get => returnYear; set => returnYear = value; }
        public string RetPeriod { get => retPeriod; set => retPeriod = value; }
        public string Qtr { get => qtr; set => qtr = value; }
        public string Json { get => json; set => json = value; }
        public string Arn { get => arn; set => arn = value; }
        public string Varn { get => varn; set => varn = value; }
        public Nullable<bool> Ocflag { get => ocflag; set => ocflag = value; }
        public Nullable<short> IsPressed1 { get => isPressed1; set => isPressed1 = value; }
        public Nullable<short> IsPressed3 { get => isPressed3; set => isPressed3 = value; }
        public Nullable<short> IsPressed9 { get => isPressed9; set => isPressed9 = value; }
        public Nullable<short> IsPressed4 { get => isPressed4; set => isPressed4 = value; }
        public string AddressToBeVerified { get => addressToBeVerified; set => addressToBeVerified = value; }
        public string VerifiedAddress { get => verifiedAddress; set => verifiedAddress = value; }
        public string TokenAsp { get => tokenAsp; set => tokenAsp = value; }
        public string UsernameAsp { get => usernameAsp; set => usernameAsp = value; }
        public string PasswordAsp { get => passwordAsp; set => passwordAsp = value; }
        public string PasswordMD5 { get => passwordMD5; set => passwordMD5 = value; }
        public string CsoReason { get => csoReason; set => csoReason = value; }
        public string TransactionDet { get => transactionDet; set => transactionDet = value; }
    }
}
