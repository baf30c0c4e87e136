/*
 * Holds ten free-text fields for a document: prefix and range descriptions for the start and end,
 * narration, document reference, billing period and three reference lines.
 */
namespace Controller.DTOs
{
    public partial class Descriptions
    {
        public string STARTINGPREFIXDESCRIPTION { get; set; }
        public string STARTINGFROMDESCRIPTION { get; set; }
        public string ENDINGPREFIXDESCRIPTION { get; set; }
        public string ENDINGTODESCRIPTION { get; set; }
        public string NARRATION { get; set; }
        public string DOCREFDESCRIPTION { get; set; }
        public string BILLINGPERIOD { get; set; }
        public string REFERENCEDESCRIPTION1 { get; set; }
        public string REFERENCEDESCRIPTION2 { get; set; }
        public string REFERENCEDESCRIPTION3 { get; set; }
    }
}
