using Controller.Constants;

namespace Controller.Helpers
{
    public static partial class VchHelper
    {
        /// <summary>Name of the generic standard document format (RepIDs.GenStdDocName).</summary>
        public static string GenStdDocName() => RepIDs.GenStdDocName;
    }
}
