/*
 * Collects the values the Data Sync BO screen shows. It holds presence flags, an offline database
 * name, and parallel inventory and accounts count sets with recommended and shown totals. It also
 * holds send, series, rejected and deleted voucher rows. Every collection is created in its
 * initializer and exposed get-only, so none is ever null, and callers add to them rather than
 * replace them.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// Result of collecting the data the Data Sync BO screen needs in one pass.
    /// </summary>
    public partial class DataSyncBOScreenResult
    {
        public bool HighRecomFlagExists { get; set; }
        public bool LowRecomFlagExists { get; set; }
        public string OfflineDbNameFromApi { get; set; }
        public bool SendVchFlagExists { get; set; }
        public long SendVchMinId { get; set; }

        /// <summary>
        /// The Lower dictionaries map an int key to an int count, while the Higher ones map it to a
        /// SyncCountValue. The two kinds cannot share a lookup, and the Ac pair below follows the
        /// same split.
        /// </summary>
        public Dictionary<int, int> COUNTS_InvLower { get; } = new Dictionary<int, int>();
        public Dictionary<int, SyncCountValue> COUNTS_InvHigher { get; } = new Dictionary<int, SyncCountValue>();
        public int COUNTS_InvRecomLower { get; set; }
        public int COUNTS_InvRecomHigher { get; set; }
        public int COUNTS_InvShowLower { get; set; }
        public int COUNTS_InvShowHigher { get; set; }

        public Dictionary<int, int> COUNTS_AcLower { get; } = new Dictionary<int, int>();
        public Dictionary<int, SyncCountValue> COUNTS_AcHigher { get; } = new Dictionary<int, SyncCountValue>();
        public int COUNTS_AcRecomLower { get; set; }
        public int COUNTS_AcRecomHigher { get; set; }
        public int COUNTS_AcShowLower { get; set; }
        public int COUNTS_AcShowHigher { get; set; }

        public List<SendVchRowDTO> SendVchRows { get; } = new List<SendVchRowDTO>();
        public List<SeriesCountRowDTO> SeriesCountsCoBranchRows { get; } = new List<SeriesCountRowDTO>();
        public List<SeriesCountRowDTO> SeriesCountsCoHORows { get; } = new List<SeriesCountRowDTO>();
        /// <summary>
        /// Reading a key that was never added with the indexer throws KeyNotFoundException, so
        /// lookups in these grouped dictionaries need TryGetValue or ContainsKey.
        /// </summary>
        public Dictionary<int, List<long>> SREFCoBranchRejRows { get; } =
            new Dictionary<int, List<long>>();
        public Dictionary<int, List<SendVchRowDTO>> SREFCoHORows { get; } =
            new Dictionary<int, List<SendVchRowDTO>>();
        public List<DeletedVchRowDTO> DELETEVCHROWS { get; } = new List<DeletedVchRowDTO>();
        public List<RejectedRowDTO> REJECTEDROWS { get; } = new List<RejectedRowDTO>();

        public bool Sp31FlagPresent { get; set; }
        public bool LastDate31PosPresent { get; set; }
    }
}
