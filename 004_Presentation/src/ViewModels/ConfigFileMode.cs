// Whether a configuration file is read or written (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum ConfigFileMode
    {
        Read,
        Write
    }
}
