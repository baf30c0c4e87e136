// Kinds of input a report option offers (written for the build from the members its callers use).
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
