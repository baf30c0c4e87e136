using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>The names of the master type mapped to this company's masters (frmMappingofMasters); null when none can be read.</summary>
        public List<MasterMappingDTO> LoadMappingDet(int masterType) => masterRepository().loadMappingDet(masterType);

        /// <summary>Replaces the master type's mappings with rows; false when they could not be kept.</summary>
        public bool SaveMappingDet(int masterType, List<MasterMappingDTO> rows) => masterRepository().saveMappingDet(masterType, rows);
    }
}
