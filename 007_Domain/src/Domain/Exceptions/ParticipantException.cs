namespace Domain.Exceptions
{
    using System;

    /// <summary>
    /// Ocurs when participant has incorrect fullname or worrole missed
    /// </summary>
    public class ParticipantException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParticipantException"/> class with a specified error message
        /// </summary>
        /// <param name="message">A message that describes the error</param>
        /// <param name="ex">Inner exception</param>
        public ParticipantException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
