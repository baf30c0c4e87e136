// Which short master the transport screens open (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum MasterFormType
    {
        Transporter,
        Port
    }
}
