using Microsoft.Win32;

namespace Controller.Helpers
{
    /// <summary>
    /// Reads and writes settings under one fixed registry key name.
    /// </summary>
    public static class RegistrySettings
    {
        private const string appRegistryPath = "BusyMagic";
    }
}
