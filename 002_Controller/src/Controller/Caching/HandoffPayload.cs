using System;
using System.Collections.Generic;

namespace Controller.Caching.DashboardRefresher
{
    /// <summary>
    /// Database kind of the company whose dashboard is refreshed.
    /// </summary>
    public enum DbProvider
    {
        Access,
        SqlServer
    }

    /// <summary>
    /// What the dashboard refresher needs to compute the dashboard metrics of the logged-in session in the
    /// background: the company's connections, year, date ranges, settings snapshot and the metrics the user sees
    /// (CompLoginServices builds it at login).
    /// </summary>
    public class HandoffPayload
    {
        public DbProvider DbProvider { get; set; }
        public string ConnectionString { get; set; }
        public string PrevYearConnectionString { get; set; }
        public string CompCode { get; set; }
        public int FinYear { get; set; }
        public int VchSeriesGrpCode { get; set; }
        public DateTime CurrStartDate { get; set; }
        public DateTime CurrEndDate { get; set; }
        public DateTime PastStartDate { get; set; }
        public DateTime PastEndDate { get; set; }
        public CompSettingsSnapshot CompSettings { get; set; }
        public List<string> VisibleMetrics { get; set; }
        public string LogFolderPath { get; set; }
        public int RefreshIntervalSeconds { get; set; }
    }
}
