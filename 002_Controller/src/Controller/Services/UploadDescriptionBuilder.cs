/*
 * Constants for building upload descriptions: part numbers 1 and 2, a maximum description length
 * of 72 and a minimum part length of 1.
 */
namespace Controller.Services
{
    public class UploadDescriptionBuilder
    {
        private const int FirstPart = 1;

        private const int SecondPart = 2;

        private const int MaxDescriptionLength = 72;

        private const int MinPartLength = 1;
    }
}
