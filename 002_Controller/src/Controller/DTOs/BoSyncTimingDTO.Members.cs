using System;

namespace Controller.DTOs
{
    /// <summary>
    /// The BoSyncTimingDTO members the data-sync repository fills (one acknowledged BO sync).
    /// </summary>
    public partial class BoSyncTimingDTO
    {
        public long RowId { get => _RowId; set => _RowId = value; }
        public DateTime SyncDateTime { get => _SyncDateTime; set => _SyncDateTime = value; }
        public DateTime LastActivityDateTime { get => _LastActivityDateTime; set => _LastActivityDateTime = value; }
    }
}
