namespace Controller.DTOs
{
    /// <summary>
    /// The two bases of the interest calculation slabs, as the report options pass them
    /// (InterestCalType 1 = day basis, kept as config record 24; 2 = amount basis, record 25).
    /// </summary>
    public static class BankIntCalSlabDTO
    {
        public const int BasisDay = 1;
        public const int BasisAmount = 2;
    }
}
