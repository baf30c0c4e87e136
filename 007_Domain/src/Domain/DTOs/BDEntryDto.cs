/*
 * Holds one entry's type number, its entry and sequence numbers, and its default value as both a
 * long serial number and text.
 */
namespace Domain.DTOs
{
    public class BDEntryDto
    {
        public int SNoType { get; set; }
        public int EntrySno { get; set; }
        public long DefaultValueSno { get; set; }
        public string DefaultValue { get; set; }
        public int SequenceSno { get; set; }
    }
}
