namespace Domain.Exceptions
{
    using System;

    /// <summary>
    /// Occurs when participant's work role is missing
    /// </summary>
    public class ParticipantWorkRoleException : ParticipantException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ParticipantWorkRoleException"/> class with a specified error message
        /// </summary>
        /// <param name="message">A message that describes the error</param>
        /// <param name="ex">Inner exception</param>
        public ParticipantWorkRoleException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
