namespace Domain.Entities
{
    /// <summary>
    /// The narration a bill reference is given (and the remarks of a reference cleared by the clear
    /// references screens); a bill reference's group is its MasterCode2.
    /// </summary>
    public partial class Tran3Entity
    {
        public string RefNarration { get; set; }
    }
}
