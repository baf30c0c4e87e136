namespace Controller.DTOs
{
    /// <summary>The names the branch office's data sync configuration reads the head office settings by.</summary>
    public partial class BranchHOConfigDTO
    {
        public HoBoSyncConfigDTO SyncConfig { get => HOBOSYNCCONFIG; set => HOBOSYNCCONFIG = value; }
    }

    public partial class HoBoSyncConfigDTO
    {
        /// <summary>Whether head office / branch office data sync is on.</summary>
        public bool EnableDataSync { get => UseHOBOSync; set => UseHOBOSync = value; }
    }
}
