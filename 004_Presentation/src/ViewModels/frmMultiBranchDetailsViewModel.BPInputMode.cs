namespace Presentation.ViewModels
{
    public partial class frmMultiBranchDetailsViewModel
    {
        /// <summary>
        /// Input modes of the branch master popup (maintainBranchMaster): 1 adds a branch, 2 modifies
        /// the current one.
        /// </summary>
        public static class BPInputMode
        {
            public const int ADD = 1;
            public const int MODIFY = 2;
        }
    }
}
