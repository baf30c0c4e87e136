/*
 * Logo placement: a path, left and top as doubles, integer width and height, and double X and Y
 * scale factors.
 */
namespace Domain.DTOs
{
    public class LogoDataDto
    {
        private string logoPath;
        private double left;
        private double top;
        private int width;
        private int height;
        private double scaleX;
        private double scaleY;
    }
}
