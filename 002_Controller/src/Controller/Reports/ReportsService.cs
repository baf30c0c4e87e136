using System;
using Controller.Interfaces.Reports;

namespace Controller.Reports
{
    public class ReportsService : IReportsService
    {
        /// <summary>
        /// Polled during long report runs; when it returns true, the run stops.
        /// </summary>
        private Func<bool> cancelCheck;
        private readonly IReportsRepository reportsRepository;
    }
}
