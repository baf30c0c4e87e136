using System;
using System.IO;
using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// The real file of an image path as the screens show it: in the online (hosted) mode a shown path
        /// starting with GlobalVars.ImagePathToBeShownInBONL stands for the same file under the program's folder;
        /// any other path is the file itself.
        /// </summary>
        public static string GetActualImageFileNameBONL(string shownPath)
        {
            if (string.IsNullOrWhiteSpace(shownPath) || !GlobalVars.BusyOnline) return shownPath;
            string shownRoot = GlobalVars.ImagePathToBeShownInBONL;
            if (string.IsNullOrEmpty(shownRoot) || !shownPath.StartsWith(shownRoot, StringComparison.OrdinalIgnoreCase)) return shownPath;
            string rest = shownPath.Substring(shownRoot.Length).TrimStart('\\', '/');
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rest);
        }
    }
}
