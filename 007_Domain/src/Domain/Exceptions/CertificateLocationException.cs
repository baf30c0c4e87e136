namespace Domain.Exceptions
{
    using System;

    /// <summary>
    /// Occurs when locationType is not equal to "Online" and address is null or empty
    /// </summary>
    public class CertificateLocationException : CertificateException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateLocationException"/> class with a specified error message
        /// </summary>
        /// <param name="message">A message that describes the error</param>
        /// <param name="ex">Inner exception</param>
        public CertificateLocationException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
