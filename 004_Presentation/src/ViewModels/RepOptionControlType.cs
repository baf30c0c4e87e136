// Kinds of input a report option offers (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum RepOptionControlType
    {
        Text,
        Numeric,
        Date,
        Boolean,
        Choice,
        Dropdown,
        FilePath,
        MasterBrowse
    }
}
