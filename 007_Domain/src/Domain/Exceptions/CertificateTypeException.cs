namespace Domain.Exceptions
{
    using System;

    /// <summary>
    /// Occurs when certificate type is not Product nor Project nor Team
    /// </summary>
    public class CertificateTypeException : CertificateException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateTypeException"/> class with a specified error message
        /// </summary>
        /// <param name="message">A message that describes the error</param>
        /// <param name="ex">Inner exception</param>
        public CertificateTypeException(string message, Exception ex)
            : base(message, ex)
        {
        }
    }
}
