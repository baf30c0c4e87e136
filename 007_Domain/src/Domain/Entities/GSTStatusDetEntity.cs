using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Maps to the GSTStatusDet table; Nullable fields let a row exist before any status check has
    /// run.
    /// </summary>
    [Table("GSTStatusDet")]
    public class GSTStatusDetEntity 
    {
        private string gstin;
        private Nullable<short> dataType;
        private string apiName;
        private string token;
        private string gstinOfTaxpayers;
        private string gstinOfTaxpayer;
        /// <summary>
        /// Portal and access-provider credentials are held as plain strings in this record, next to
        /// the tokens they produce.
        /// </summary>
        private string gaUserName;
        private string gaPassword;
        private string requestJson;
        private string responseJson;
        private string status1;
        /// <summary>
        /// Null means no validity has been recorded yet, which is different from a date in the
        /// past.
        /// </summary>
        private Nullable<DateTime> statusValidTill;
        private Nullable<DateTime> lastStatusChecked;
        private Nullable<DateTime> lastStatusObtained;
        private string api2Json;
        private string authJson;
        private string multipleGstinJson;
        private string returnType;
        private string returnYear;
        private string retPeriod;
        private string qtr;
        private string json;
        private string arn;
        private string varn;
        private Nullable<bool> ocflag;
        /// <summary>
        /// Nullable shorts, so each one has three states: null, zero and a set value.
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
    }
}
