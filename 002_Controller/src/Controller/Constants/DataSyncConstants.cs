namespace Controller.Constants
{
    /// <summary>
    /// Service codes (SC) of the branch office / head office data-sync exchange: each request the branch posts to
    /// its head office's data-sync service carries one of these in its SC field (as the other web services'
    /// requests carry theirs, see BDEPConstants).
    /// </summary>
    public static class DataSyncConstants
    {
        /// <summary>Checks that the head office knows the company / branch and accepts the sync user.</summary>
        public const int SC_DS_HANDSHAKE = 1;
        /// <summary>The head office company's configuration (HOCompConfigDTO).</summary>
        public const int SC_DS_GET_HO_CONFIG = 2;
        /// <summary>How many masters / vouchers (per type) wait at the head office for this branch, and the rejected rows.</summary>
        public const int SC_DS_GET_RECEIVE_COUNTS = 3;
        /// <summary>Queues the branch's changed masters / vouchers at the head office.</summary>
        public const int SC_DS_SEND_DATA = 4;
        /// <summary>The records the head office holds for this branch.</summary>
        public const int SC_DS_RECEIVE_DATA = 5;
        /// <summary>Tells the head office which received records the branch has taken over.</summary>
        public const int SC_DS_ACK_RECEIVED = 6;
        /// <summary>Drops rows the head office rejected (by their head office queue id).</summary>
        public const int SC_DS_DELETE_REJECTED = 7;
        /// <summary>The head office's branch settings, material centres and voucher series a new branch creates.</summary>
        public const int SC_DS_GET_CREATION_DATA = 8;
    }
}
