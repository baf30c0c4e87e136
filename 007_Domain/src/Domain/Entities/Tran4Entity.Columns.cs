namespace Domain.Entities
{
    /// <summary>
    /// The Tran4 columns this program reads (the dashboard's Tran4Row names them): the two master
    /// codes and amounts D1..D3.
    /// </summary>
    public partial class Tran4Entity
    {
        public int MasterCode1 { get; set; }
        public int MasterCode2 { get; set; }
        public double D1 { get; set; }
        public double D2 { get; set; }
        public double D3 { get; set; }
    }
}
