namespace Presentation.ViewModels
{
    /// <summary>Kind of selective-approval condition.</summary>
    public enum SaConditionKind { None = 0, Numeric, List, Blank, Vouchers, Bills, ItemsBrands, Values, Others }

    /// <summary>Static definition of one selective-approval condition.</summary>
    public class SaConditionDef
    {
        public string Name;
        public SaConditionKind Kind;
        public bool HasDrCr;
        /// <summary>
        /// The name is kept as is; only the bool field is shown, with nothing that reads it.
        /// </summary>
        public bool IsItemGenCon;
        public int MasterType;
    }
}
