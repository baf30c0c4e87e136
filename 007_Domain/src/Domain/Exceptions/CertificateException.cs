namespace Domain.Exceptions
{
    using System;

    /// <summary>
    /// Occurs when certificate id doesn't exist
    /// </summary>
    public class CertificateException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateException"/> class with a specified error message
        /// </summary>
        /// <param name="message">A message that describes the error</param>
        /// <param name="ex">Inner exception</param>
        public CertificateException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
