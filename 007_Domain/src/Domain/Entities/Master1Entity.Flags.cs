namespace Domain.Entities
{
    /// <summary>
    /// The boolean columns of a master under the short names the branch screens read them by
    /// (B5 = the fifth flag column; for a branch, whether its data is synced to the branch office).
    /// </summary>
    public partial class Master1Entity
    {
        [System.ComponentModel.DataAnnotations.Schema.NotMapped] public bool? B5 { get => Flag5; set => Flag5 = value; }
    }
}
