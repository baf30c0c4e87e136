namespace Controller.DTOs
{
    /// <summary>
    /// Read as a head office / branch office pair (head office config screen): BOOL1 updates in
    /// the head office, BOOL2 in the branch office.
    /// </summary>
    public partial class DirectionalFlagDTO
    {
        public bool UpdateInHO { get => BOOL1; set => BOOL1 = value; }
        public bool UpdateInBO { get => BOOL2; set => BOOL2 = value; }
    }
}
