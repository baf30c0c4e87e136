using Controller.Constants;

namespace Presentation.ViewModels
{
    // Reserved group codes under which the PIR XML import creates the masters it does not find.
    public partial class frmPIRXMLViewModel
    {
        private enum MasterCodes
        {
            // Parties go under the reserved party group Sundry Debtors (SystemPredefAcGroups).
            PartyAccounts = SystemPredefAcGroups.sundryDebtors,
            // No reserved item group code exists in the tree; 0 lets createDefaultMaster use the engine's
            // default parent, as frmPIRConfigViewModel creates its items.
            ItemParent1 = 0
        }
    }
}
