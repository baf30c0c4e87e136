/*
 * Exposes the given report map directly as a public readonly field; the map is neither copied nor
 * null-checked.
 */
using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class ReportPermissions
    {
        public readonly IReadOnlyDictionary<int, UserReportPermission> reports;

        public ReportPermissions(IReadOnlyDictionary<int, UserReportPermission> reports)
        {
            this.reports = reports;
        }
    }
}
