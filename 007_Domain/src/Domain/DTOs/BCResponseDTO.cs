/*
 * Returns whether an operation succeeded, with a message and the form name, company number and
 * form version it concerns.
 */
namespace Domain.DTOs
{
    public class BCResponseDTO
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string FormName { get; set; }
        public int CompanySno { get; set; }
        public int FormVersion { get; set; }
    }
}
