/*
 * Bundles one branch configuration with a list of MCMastDTO masters and a list of
 * HOVchSeriesCreateDTO vouchers, all null until assigned.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class HOConfigCreationDataDTO
    {
        public BranchHOConfigDTO Branch { get; set; }
        public List<MCMastDTO> Masters { get; set; }
        public List<HOVchSeriesCreateDTO> Vouchers { get; set; }
    }
}
