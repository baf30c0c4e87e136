/*
 * Carries a request naming a user, company, table and field, with the value held as a string in
 * ByteValue or StringValue and IsText alongside; nothing here keeps only one of them filled. The
 * screen members add a certificate name, PIN, vendor id, print flag and replacement text.
 */
namespace Domain.DTOs
{
    public class DSCRequestDTO
    {
        public int ID { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string TableName { get; set; }
        public string FieldName { get; set; }
        public bool IsText { get; set; }
        public string ByteValue { get; set; }
        public string StringValue { get; set; }

        // Members the screens read and write by these names.
        public string dscCertName { get; set; }
        public string dscPin { get; set; }
        public int dscVendorId { get; set; }
        public bool printDSC { get; set; }
        public string strToReplaceForDSC { get; set; }
    }
}
