using Controller.Constants;

namespace Presentation.ViewModels
{
    // Master configurations the scheme master reads (IMastConfigRepository.LoadConfig takes the master type).
    public partial class FrmSchemeMastViewModel
    {
        private enum MastConfigs
        {
            // The item (material) master's configuration: its optional fields.
            MATERIAL_MAST = MasterConstants.ITEM_MAST
        }
    }
}
