using Domain.Enums;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        // Captions of the data-sync "ask for sync" choices, by AskForSyncMode code.
        private static readonly string[] AskForSyncCaptions = { "Not Required", "Later", "Immediately" };

        /// <summary>Caption of an AskForSyncMode code ("" for an unknown code).</summary>
        public static string AskForSyncInt2Str(int mode)
        {
            if (mode == (int)AskForSyncMode.NotRequired) return AskForSyncCaptions[0];
            if (mode == (int)AskForSyncMode.Later) return AskForSyncCaptions[1];
            if (mode == (int)AskForSyncMode.Immediately) return AskForSyncCaptions[2];
            return "";
        }

        /// <summary>AskForSyncMode code of a caption (NotRequired for an unknown one).</summary>
        public static int AskForSyncStr2Int(string caption)
        {
            string c = (caption ?? "").Trim();
            if (string.Equals(c, AskForSyncCaptions[1], System.StringComparison.OrdinalIgnoreCase)) return (int)AskForSyncMode.Later;
            if (string.Equals(c, AskForSyncCaptions[2], System.StringComparison.OrdinalIgnoreCase)) return (int)AskForSyncMode.Immediately;
            return (int)AskForSyncMode.NotRequired;
        }
    }
}
