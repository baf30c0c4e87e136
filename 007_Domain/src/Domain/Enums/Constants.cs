namespace Domain.Enums.Constants
{
    /// <summary>Report constants, read through the alias ConstsR.</summary>
    public static class Reports
    {
        /// <summary>Field ids of report columns that get their own on-enter handling.</summary>
        public enum FieldList
        {
            GSTR1Section = 1,
            GSTR1SupplyType,
            GSTR1TaxPer,
            GSTR1CAmt,
            GSTR1SAmt,
            GSTR1IAmt,
            GSTR1AdjAmtAdd,
            GSTR1AdjAmtSub,
            GSTR1OtherCharges,
        }
    }

    /// <summary>Account constants, imported through the alias ConstsA; no member is read yet.</summary>
    public static class Acc
    {
    }
}
