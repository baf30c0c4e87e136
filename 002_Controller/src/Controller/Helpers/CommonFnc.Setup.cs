using System;
using System.IO;
using Controller.DTOs;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// The Access data-path settings file: data path, mode and security-file path, separated
        /// by ';'.
        /// </summary>
        public const string DATA_PATH_FILE = @"C:\SyteRia\System\DataPath.txt";

        /// <summary>
        /// Name of the printer Windows uses by default, found at start-up ("" when none).
        /// </summary>
        public static string defaultPrinterName = string.Empty;

        public static void DetectDefaultPrinter()
        {
            try
            {
                defaultPrinterName = new System.Drawing.Printing.PrinterSettings().PrinterName ?? string.Empty;
            }
            catch
            {
                defaultPrinterName = string.Empty;
            }
        }

        /// <summary>
        /// The saved data-path settings, or null when none are saved.
        /// </summary>
        public static DataPathDTO getDataPathInfoDirect()
        {
            if (!File.Exists(DATA_PATH_FILE)) return null;
            string[] parts = File.ReadAllText(DATA_PATH_FILE).Trim().Split(';');
            return new DataPathDTO
            {
                dataPath = FileReader.part(parts, 0),
                mode = Text2Int(FileReader.part(parts, 1)),
                securityFilePath = FileReader.part(parts, 2)
            };
        }

        public static void setDataPathInfo(DataPathDTO info)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DATA_PATH_FILE));
            File.WriteAllText(DATA_PATH_FILE, string.Join(";", info.dataPath ?? "", info.mode.ToString(), info.securityFilePath ?? ""));
        }

        /// <summary>
        /// The saved Access data path ("" when none is saved).
        /// </summary>
        public static string getAccessDataPathDirect()
        {
            // with its trailing separator, as App.OnStartup sets GlobalVars.dataPath: the callers append the company code
            string path = getDataPathInfoDirect()?.dataPath ?? string.Empty;
            return path.Length == 0 || path.EndsWith("\\") ? path : path + "\\";
        }

        /// <summary>
        /// The Access data path in force: the session override's when one is active.
        /// </summary>
        public static string getAccessDataPath()
        {
            if (SessionOverride.IsActive && SessionOverride.AccessDataPath != null)
                return SessionOverride.AccessDataPath;
            return getAccessDataPathDirect();
        }
    }
}
