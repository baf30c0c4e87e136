using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Maps to the GetGeneratedEWayBillDet table; one row per permit number.
    /// </summary>
    [Table("GetGeneratedEWayBillDet")]
    public class GetGeneratedEWayBillDetEntity 
    {
        private string ewbNo;
        private string destRef;
        private Nullable<DateTime> generatedDate;
        private string generatedBy;
        /// <summary>
        /// Null when no expiry was recorded, so code that checks expiry must handle the missing
        /// value.
        /// </summary>
        private Nullable<DateTime> expiryDate;
        private string genMode;
        /// <summary>
        /// Distance is kept as text, so it has to be parsed before any arithmetic.
        /// </summary>
        private string actualDist;
        private string status;
        private string json;
        private Nullable<double> overAllTaxable;
        private string supplierCity;
        private string buyerLegalName;
        private Nullable<DateTime> lastModifiedOn;
        private Nullable<int> docCount;
        private string buyerGstin;
        private string transporterName;
        private string vehicleNo;
    }
}
