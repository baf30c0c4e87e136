/*
 * Maps each key to its error messages. The constructor turns a null argument into an empty
 * dictionary, though the public setter can still assign null later.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public class ValidationExceptionDTO
    {
        public Dictionary<string, string[]> Errors { get; set; }

        public ValidationExceptionDTO(Dictionary<string, string[]> errors)
        {
            Errors = errors ?? new Dictionary<string, string[]>();
        }
    }
}
