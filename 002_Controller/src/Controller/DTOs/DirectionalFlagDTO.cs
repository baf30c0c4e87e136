/*
 * Holds two boolean flags, BOOL1 and BOOL2, both false by default.
 */
namespace Controller.DTOs
{
    public partial class DirectionalFlagDTO
    {
        public bool BOOL1 { get; set; }
        public bool BOOL2 { get; set; }
    }
}
