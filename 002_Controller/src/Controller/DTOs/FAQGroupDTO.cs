/*
 * Holds one FAQ group's id, name and a short-typed active flag.
 */
namespace Controller.DTOs
{
    public partial class FAQGroupDTO
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
        public short IsActive { get; set; }
    }
}
