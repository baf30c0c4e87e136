/*
 * A shared read-only list of ExportMasterInfo entries.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public static class MasterTypeIndexMap
    {
        public static readonly IReadOnlyList<ExportMasterInfo> Masters;
    }
}
