/*
 * Configuration view of series groups, types and warehouses. The collections are
 * Collection<object>, so their items have no static type and readers must cast them.
 */
using System.Collections.ObjectModel;

namespace Controller.DTOs
{
    public partial class VchSeriesGrpConfigDTO
    {
        public Collection<object> VchSeriesGroups { get; set; }

        public Collection<object> VchTypes { get; set; }

        public long SelectedVchSerGrp { get; set; }

        public string SelectedVchSerGrpName { get; set; }

        public Collection<object> Warehouses { get; set; }

        public Collection<object> SelectedWarehouses { get; set; }
    }
}
