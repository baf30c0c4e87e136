namespace Domain.Models.Intefaces
{
    /// <summary>
    /// Participant properties
    /// </summary>
    public interface IParticipant
    {
        /// <summary>
        /// Gets or sets id of the participant
        /// </summary>
        int Id { get; set; }

        /// <summary>
        /// Gets or sets fullname of the participant
        /// </summary>
        string FullName { get; set; }
    }
}
