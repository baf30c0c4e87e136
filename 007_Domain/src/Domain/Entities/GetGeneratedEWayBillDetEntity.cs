/*
 * Maps one row of the GetGeneratedEWayBillDet table through the Table attribute. It holds an EwbNo
 * with its generation and expiry times, buyer, supplier and transport details, and the raw JSON,
 * and each property passes its field through unchanged.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("GetGeneratedEWayBillDet")]
    public class GetGeneratedEWayBillDetEntity 
    {
        /// <summary>
        /// EwbNo is a string, so leading zeros survive and no numeric range applies.
        /// </summary>
        private string ewbNo;
        private string destRef;
        /// <summary>
        /// The class does not compare GeneratedDate and ExpiryDate, so an expiry earlier than
        /// generation is stored as given.
        /// </summary>
        private Nullable<DateTime> generatedDate;
        private string generatedBy;
        private Nullable<DateTime> expiryDate;
        private string genMode;
        /// <summary>
        /// ActualDist is text, so arithmetic on it needs parsing by the caller.
        /// </summary>
        private string actualDist;
        private string status;
        private string json;
        /// <summary>
        /// OverAllTaxable and DocCount are nullable, so null stands for no value, distinct from 0.
        /// </summary>
        private Nullable<double> overAllTaxable;
        private string supplierCity;
        private string buyerLegalName;
        private Nullable<DateTime> lastModifiedOn;
        private Nullable<int> docCount;
        private string buyerGstin;
        private string transporterName;
        private string vehicleNo;

        // Public properties over the fields above, for EF and the repositories.
        public string EwbNo { get => ewbNo; set => ewbNo = value; }
        public string DestRef { get => destRef; set => destRef = value; }
        public Nullable<DateTime> GeneratedDate { get => generatedDate; set => generatedDate = value; }
        public string GeneratedBy { get => generatedBy; set => generatedBy = value; }
        public Nullable<DateTime> ExpiryDate { get => expiryDate; set => expiryDate = value; }
        public string GenMode { get => genMode; set => genMode = value; }
        public string ActualDist { get => actualDist; set => actualDist = value; }
        public string Status { get => status; set => status = value; }
        public string Json { get => json; set => json = value; }
        public Nullable<double> OverAllTaxable { get => overAllTaxable; set => overAllTaxable = value; }
        public string SupplierCity { get => supplierCity; set => supplierCity = value; }
        public string BuyerLegalName { get => buyerLegalName; set => buyerLegalName = value; }
        public Nullable<DateTime> LastModifiedOn { get => lastModifiedOn; set => lastModifiedOn = value; }
        public Nullable<int> DocCount { get => docCount; set => docCount = value; }
        public string BuyerGstin { get => buyerGstin; set => buyerGstin = value; }
        public string TransporterName { get => transporterName; set => transporterName = value; }
        public string VehicleNo { get => vehicleNo; set => vehicleNo = value; }
    }
}
