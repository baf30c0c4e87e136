/*
 * Records sync timing for one row: a long row id, a sync time and a last activity time.
 */
using System;

namespace Controller.DTOs
{
    public partial class BoSyncTimingDTO
    {
        private long _RowId;
        /// <summary>
        /// Both times are non-nullable DateTime, so unset ones read as DateTime.MinValue, not null.
        /// </summary>
        private DateTime _SyncDateTime;
        private DateTime _LastActivityDateTime;
    }
}
