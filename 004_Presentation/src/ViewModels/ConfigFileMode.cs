// Whether a configuration file is read or written (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum ConfigFileMode
    {
        Read,
        Write
    }
}
