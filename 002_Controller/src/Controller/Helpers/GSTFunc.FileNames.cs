using System.IO;
using Controller.Constants;

namespace Controller.Helpers
{
    public partial class GSTFunc
    {
        /// <summary>The company code as it goes into export / log file names (characters a file name may not hold dropped).</summary>
        public static string GetCompCodeForFileName()
        {
            string code = (GlobalVars.compCode ?? "").Trim();
            foreach (char c in Path.GetInvalidFileNameChars())
                code = code.Replace(c.ToString(), "");
            return code;
        }
    }
}
