/*
 * Tracks sync rights as current and previous SyncRightDTO lists. SeriesSyncInfo gathers one
 * series' flags for sync use, add, modify and renumbering, plus a branch code.
 */
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Services
{
    public sealed partial class VoucherSyncEntitlementService
    {
        public struct SeriesSyncInfo
        {
            public bool UsedInSync;

            public bool Add;

            public bool Modify;

            public bool AllowRenumbering;

            public long BranchCode;
        }

        /// <summary>
        /// Sentinel branch code -1; declared long to match SeriesSyncInfo.BranchCode.
        /// </summary>
        private const long AllBranches = -1L;

        private List<SyncRightDTO> syncRights;

        private List<SyncRightDTO> previousSyncRights;
    }
}
