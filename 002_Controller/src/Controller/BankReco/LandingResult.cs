using System;
using System.Collections.Generic;
using System.Globalization;

namespace Controller.BankReco
{
    /// <summary>
    /// Landing data of the bank-reconciliation service (the statements screen, FrmUploadFileViewModel.ApplyLanding):
    /// totals and the uploaded statements. Field names are those of the service's JSON; the *Any members read a
    /// value whatever JSON form it came in (number or text, missing = 0/empty).
    /// </summary>
    public class LandingResult
    {
        public LandingAnalytics analytics { get; set; }
        public List<LandingStatement> statements { get; set; }
        public List<LandingStatement> in_progress { get; set; }
        public List<LandingStatement> completed { get; set; }
        public int total_count { get; set; }
        public int in_progress_count { get; set; }
        public int completed_count { get; set; }

        public LandingAnalytics AnalyticsAny => analytics ?? new LandingAnalytics();
        public List<LandingStatement> StatementsAny => statements ?? new List<LandingStatement>();
        public List<LandingStatement> InProgressAny => in_progress ?? new List<LandingStatement>();
        public List<LandingStatement> CompletedAny => completed ?? new List<LandingStatement>();
    }

    /// <summary>Totals over all statements of the landing screen.</summary>
    public class LandingAnalytics
    {
        public object total_deposit { get; set; }
        public object total_withdrawal { get; set; }
        public object reconciled_amount { get; set; }
        public object uncleared_amount { get; set; }

        public decimal DepositAny => LandingValue.Dec(total_deposit);
        public decimal WithdrawalAny => LandingValue.Dec(total_withdrawal);
        public decimal ReconciledAny => LandingValue.Dec(reconciled_amount);
        public decimal UnclearedAny => LandingValue.Dec(uncleared_amount);
    }

    /// <summary>One uploaded bank statement as the landing screen lists it.</summary>
    public class LandingStatement
    {
        public object statement_id { get; set; }
        public object id { get; set; }
        public string status { get; set; }
        public string start_date { get; set; }
        public string end_date { get; set; }
        public string bank_name { get; set; }
        public string bank { get; set; }
        public string account_no { get; set; }
        public string statement_name { get; set; }
        public object uncleared_amount { get; set; }
        public object reconciled_amount { get; set; }
        /// <summary>The bank account of the books the statement was saved for (its master code).</summary>
        public object bank_code { get; set; }

        public long StatementIdAny => LandingValue.Long(statement_id ?? id);
        public string BankAny => string.IsNullOrWhiteSpace(bank_name) ? bank : bank_name;
        public decimal UnclearedAmt => LandingValue.Dec(uncleared_amount);
        public decimal ReconciledAmt => LandingValue.Dec(reconciled_amount);
        public int BankCodeAny => (int)LandingValue.Long(bank_code);
    }

    internal static class LandingValue
    {
        internal static decimal Dec(object v)
        {
            if (v == null) return 0m;
            decimal d;
            return decimal.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Any,
                                    CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        internal static long Long(object v)
        {
            if (v == null) return 0;
            long l;
            return long.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Integer,
                                 CultureInfo.InvariantCulture, out l) ? l : 0;
        }
    }
}
