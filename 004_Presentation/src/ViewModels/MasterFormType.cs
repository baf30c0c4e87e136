// Which short master the transport screens open (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum MasterFormType
    {
        Transporter,
        Port
    }
}
