namespace Domain.Entities
{
    /// <summary>
    /// Credit or debit adjustment that holds two key fields, one for each of the two linked
    /// records.
    /// </summary>
    public class Tran6Entity
    {
        private int YYYYCCCCCCRRRRRRRRRR;
        private int SRNO;
        private int YYYYCCCCCCRRRRRRRRRR2;
        private short UPLOADEDTO;
        private double CREDIT_AMT;
        private double DEBIT_AMT;
        private double TCS_AMT;
    }
}
