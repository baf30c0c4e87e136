namespace Domain.Models.Intefaces
{
    /// <summary>
    /// Certificate properties
    /// </summary>
    public interface ICertificate
    {
        /// <summary>
        /// Gets or sets id
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets certificate name
        /// </summary>
        string CertName { get; set; }

        /// <summary>
        /// Gets or sets type
        /// </summary>
        CertificateTypeEnum Type { get; set; }

        /// <summary>
        /// Gets or sets description
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets location
        /// </summary>
        LocationEnum Location { get; set; }

        /// <summary>
        /// Gets or sets address
        /// </summary>
        string Address { get; set; }
    }
}
