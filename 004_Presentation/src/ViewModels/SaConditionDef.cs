namespace Presentation.ViewModels
{
    /// <summary>Kind of selective-approval condition.</summary>
    public enum SaConditionKind { Vouchers = 0, Bills = 1, ItemsBrands = 2, Values = 3, Others = 4 }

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
