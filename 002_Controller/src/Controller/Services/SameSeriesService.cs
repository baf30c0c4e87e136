/*
 * Names a processor and its named mutex, and keeps one static Mutex shared by every instance in
 * the process.
 */
using System.Threading;
using Controller.DTOs;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class SameSeriesService
    {
        private const string ProcessorName = "BusyMagicRealProcessor";

        /// <summary>
        /// Other processes can open a named Mutex by this name, so the string must match exactly
        /// wherever the lock is shared.
        /// </summary>
        private const string ProcessorMutexName = "BusyMagicRealProcessor_Mutex";

        private static Mutex processorMutex;
    }
}
