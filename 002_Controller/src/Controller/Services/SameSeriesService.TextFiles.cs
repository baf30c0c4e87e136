using System.IO;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class SameSeriesService
    {
        /// <summary>
        /// Creates the same-series exchange folder that the BusyMagicRealProcessor service watches: BusyMagicReal
        /// with DataSender.txt, DataReceiver.txt and UserMapping.txt (the names its Worker uses), under the shared
        /// folder of the silent config when one is set (not in online mode), else under the company data path.
        /// Existing files are kept as they are.
        /// </summary>
        public static void CreateSameSeriesTextFiles()
        {
            string root = null;
            if (!GlobalVars.BusyOnline)
                root = ServiceRegistry.Resolve<IMasterServiceRepository>().getSilentConfigSharedFolderPath();
            if (string.IsNullOrWhiteSpace(root))
                root = GlobalVars.dataPath;
            if (string.IsNullOrWhiteSpace(root))
                return;

            string sameSeries = Path.Combine(root.Trim(), "BusyMagicReal");
            Directory.CreateDirectory(sameSeries);
            foreach (string name in new[] { "DataSender.txt", "DataReceiver.txt", "UserMapping.txt" })
            {
                string file = Path.Combine(sameSeries, name);
                if (!File.Exists(file))
                    File.WriteAllText(file, "");
            }
        }
    }
}
