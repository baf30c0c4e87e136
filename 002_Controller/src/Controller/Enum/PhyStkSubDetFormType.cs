namespace Controller.Enum
{
    /// <summary>
    /// Members start at 1, so default(PhyStkSubDetFormType) is 0 and matches no member.
    /// </summary>
    public enum PhyStkSubDetFormType
    {
        Parameter = 1,
        MRP = 2,
        Batch = 3,
        SerialNo = 4,
        /// <summary>
        /// Physical stock valuation, the form's fifth kind.
        /// </summary>
        PhyStkVal = 5
    }
}
