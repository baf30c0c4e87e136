namespace Domain.DTOs
{
    public partial class StdConfigDTO
    {
        /// <summary>Company name printed at the head of the standard document (the company's print name).</summary>
        public string CompName { get; set; }

        /// <summary>The company's address in the two lines the standard document prints (PrintingService.makeAddressIn2Lines).</summary>
        public string Address1 { get; set; }
        public string Address2 { get; set; }
    }
}
