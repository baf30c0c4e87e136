namespace Domain.Entities
{
    /// <summary>A FAQ group master, as the short-master screen edits it through FAQGroupDTO.</summary>
    public class FAQGroupEntity
    {
        public int Code { get; set; }
        public short MasterType { get; set; }
        public string Name { get; set; }
    }
}
