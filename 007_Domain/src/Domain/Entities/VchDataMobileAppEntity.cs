/*
 * Maps to the VchDataMobileApp table through the Table attribute instead of the class name. Every
 * string member accepts null, and userID and branchID are nullable ints, so a row may lack either.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    [Table("VchDataMobileApp")]
    public class VchDataMobileAppEntity
    {
        public int RefOrderID { get; set; }
        public string tableName { get; set; }
        public string guID_1 { get; set; }
        public string guID_1B { get; set; }
        public string guID_2 { get; set; }
        public string guID_3 { get; set; }
        public int? userID { get; set; }
        public int? branchID { get; set; }
        public string transID { get; set; }  
        public string additionalInfo { get; set; }
    }
}
