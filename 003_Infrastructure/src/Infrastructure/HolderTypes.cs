// Types that SessionHolder (field hashState) and LicenseTicket (field State) name and no file declares.
// Nothing reads those fields and no caller uses either holder, so the types carry no members.
namespace Infrastructure
{
    public sealed class HashState
    {
    }

    public enum aep
    {
    }
}
