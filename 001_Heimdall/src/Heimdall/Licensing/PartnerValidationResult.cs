/*
 * Holds a partner check's validity, error message and role.
 */
namespace Heimdall.Licensing
{
    public class PartnerValidationResult
    {
        public bool Valid { get; set; }
        public string ErrorMessage { get; set; }
        public string Role { get; set; }
    }
}
