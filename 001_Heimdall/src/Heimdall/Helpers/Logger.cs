using System.Diagnostics;

namespace HEIMDALL.Helpers.Logging
{
    /// <summary>
    /// Writes Heimdall's informational messages to the trace listeners.
    /// </summary>
    public static class Logger
    {
        public static void Info(string message)
        {
            Trace.TraceInformation(message);
        }
    }
}
