namespace Domain.DTOs
{
    public class InvoiceSubjectDTO
    {
        /// <summary>
        /// Pairs a name with its subject text; both are null until set.
        /// </summary>
        public string Name { get; set; }
        public string Subject { get; set; }

        // Members the screens read and write by these names.
        public string vchName { get; set; }
        public string vchNo { get; set; }
    }
}
