/*
 * Groups sync records by kind into six private readonly lists, alongside a private flag and a
 * narration. Because the lists are readonly, they can be assigned only during construction.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class SyncBatchDTO
    {
        private readonly List<SyncRecordDTO> armItems;
        private readonly List<SyncRecordDTO> armLedgers;
        private readonly List<SyncRecordDTO> armBillByBillPostings;
        private readonly List<SyncRecordDTO> armCurrencies;
        private readonly List<SyncRecordDTO> armCostCentres;
        private readonly List<SyncRecordDTO> armVchTransactions;
        private bool IsFromExp;
        private string armNarration;
    }
}
