/*
 * Holds a logo's id, an int alignment code, its height and width as doubles, and its value as a
 * string.
 */
namespace Domain.DTOs
{
    public class LogoInfoDTO
    {
        public int LogoID { get; set; }    
        public int LogoAlign { get; set; }
        public double LogoHeight { get; set; }
        public double LogoWidth { get; set; }
        public string logovalue { get; set; }
    }
}
