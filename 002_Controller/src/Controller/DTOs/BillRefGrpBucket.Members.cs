namespace Controller.DTOs
{
    // What the bill-by-bill screen reads of a bucket: one auto reference per reference group.
    public partial class BillRefGrpBucket
    {
        public string RefGrpName { get; set; }
        public long RefGrpCode { get; set; }
        public double Amount { get; set; }
        public int CreditDays { get; set; }
    }
}
