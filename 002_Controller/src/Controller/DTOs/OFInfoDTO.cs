/*
 * Carries ten optional field strings and ten search strings as plain auto-properties without
 * checks, so any of them may be null.
 */
namespace Controller.DTOs
{
    public class OFInfoDTO
    {
        public string sOptionalField1 { get; set; }

        public string sOptionalField2 { get; set; }

        public string sOptionalField3 { get; set; }

        public string sOptionalField4 { get; set; }

        public string sOptionalField5 { get; set; }

        public string sOptionalField6 { get; set; }

        public string sOptionalField7 { get; set; }

        public string sOptionalField8 { get; set; }

        public string sOptionalField9 { get; set; }

        public string sOptionalField10 { get; set; }

        /// <summary>
        /// The search strings are numbered one to ten like the values above, but nothing in this
        /// class links a search string to the value with the same number.
        /// </summary>
        public string sSearchOptionalField1 { get; set; }

        public string sSearchOptionalField2 { get; set; }

        public string sSearchOptionalField3 { get; set; }

        public string sSearchOptionalField4 { get; set; }

        public string sSearchOptionalField5 { get; set; }

        public string sSearchOptionalField6 { get; set; }

        public string sSearchOptionalField7 { get; set; }

        public string sSearchOptionalField8 { get; set; }

        public string sSearchOptionalField9 { get; set; }

        public string sSearchOptionalField10 { get; set; }
    }
}
