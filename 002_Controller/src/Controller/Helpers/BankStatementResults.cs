namespace Controller.Helpers
{
    /// <summary>
    /// What the bank-statement extract-ifsc call returns for an uploaded statement
    /// (field names as the service sends them).
    /// </summary>
    public class ExtractIfscResult
    {
        public string ifsc_code { get; set; }
        public string draft_statement_id { get; set; }
        public string file_type { get; set; }

        /// <summary>Notice to show the user about what was detected; null when none.</summary>
        public string InfoNotice { get; set; }
    }

    /// <summary>
    /// Header details read from a bank statement (bank, branch, account, period).
    /// The service may send the bank, branch and IFSC under either of two names.
    /// </summary>
    public class BankHeadersResult
    {
        public string bank_name { get; set; }
        public string bank { get; set; }
        public string branch_name { get; set; }
        public string branch { get; set; }
        public string ifsc_code { get; set; }
        public string ifsc { get; set; }
        public string account_no { get; set; }
        public string statement_name { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }

        /// <summary>Notice to show the user about what was detected; null when none.</summary>
        public string InfoNotice { get; set; }

        public string BankAny => firstOf(bank_name, bank);
        public string BranchAny => firstOf(branch_name, branch);
        public string IfscAny => firstOf(ifsc_code, ifsc);

        private static string firstOf(string a, string b) => string.IsNullOrWhiteSpace(a) ? b : a;
    }
}
