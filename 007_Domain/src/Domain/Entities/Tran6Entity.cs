/*
 * Holds credit, debit and TCS amounts between two records, plus public opening-detail columns.
 */
namespace Domain.Entities
{
    public class Tran6Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private int SRNO;
        private int YYYYCCCCCCRRRRRRRRRR2;
        private short UPLOADEDTO;
        private double CREDIT_AMT;
        private double DEBIT_AMT;
        private double TCS_AMT;

        // Opening detail columns the order opening screen writes and reads by these names.
        public int MasterCode1 { get; set; }
        public int MasterCode2 { get; set; }
        public short StockType { get; set; }
        /// <summary>
        /// This is the only public property here that is backed by a private field, so writing SrNo
        /// changes SRNO and reading SrNo returns it.
        /// </summary>
        public int SrNo { get => SRNO; set => SRNO = value; }
        public double D1 { get; set; }
        public double D2 { get; set; }
        public double D3 { get; set; }
    }
}
