/*
 * Reads cached dashboard rows for a date range and dfsGrpCode, or checks whether any exist.
 */
using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Interfaces
{
    public interface IDashboardCacheRepository
    {
        List<DashboardCacheRowDTO> GetRows(DateTime fromDate, DateTime toDate, int dfsGrpCode);
        bool HasAnyRow(DateTime fromDate, DateTime toDate, int dfsGrpCode);
    }
}
