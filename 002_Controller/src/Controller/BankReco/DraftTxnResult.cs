using System;
using System.Collections.Generic;
using System.Linq;

namespace Controller.BankReco
{
    /// <summary>
    /// The AI bank-reconciliation service's reading of an uploaded statement, before reconciliation (the column
    /// mapping screen's ApplyDraftTxn): the statement's columns, the field each column is taken for and the first
    /// rows as read. Field names are those of the service's JSON.
    /// </summary>
    public class DraftTxnResult
    {
        public List<string> bank_columns { get; set; }
        public List<DraftTxnMapping> mappings { get; set; }
        public List<DraftTxnRow> draft_txns { get; set; }

        private DraftTxnMapping mappingFor(string fieldKey)
            => mappings?.FirstOrDefault(m => m != null && string.Equals(m.field_key, fieldKey, StringComparison.OrdinalIgnoreCase));

        /// <summary>The statement column the service takes for the field; null when none.</summary>
        public string PossibleFor(string fieldKey) => mappingFor(fieldKey)?.possible;

        /// <summary>The field's caption as the service names it; null when none.</summary>
        public string FieldNameFor(string fieldKey) => mappingFor(fieldKey)?.field_name;
    }

    /// <summary>One field of the statement (field_key, e.g. "transaction_date") and the column taken for it (possible).</summary>
    public class DraftTxnMapping
    {
        public string field_name { get; set; }
        public string field_key { get; set; }
        public string possible { get; set; }
    }

    /// <summary>One statement row as the service read it.</summary>
    public class DraftTxnRow
    {
        public string transaction_date { get; set; }
        public string value_date { get; set; }
        public string narration { get; set; }
        public string chq_ref_no { get; set; }
        public decimal? deposit { get; set; }
        public decimal? withdrawl { get; set; }
        public decimal? closing_balance { get; set; }
    }
}
