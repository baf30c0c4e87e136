/*
 * Holds one voucher type's rights as independent settable flags. VoucherPermissions.get returns
 * the stored instance, or when none is stored, the shared UserVchPermissionDefaults.none, whose
 * flags start false and are shared by every caller that receives it.
 */
namespace Domain.Users.UserPermissions
{
    public sealed class UserVoucherPermission
    {
        private bool _showInMenu;
        private bool _canView;
        private bool _canCreate;
        private bool _canAlter;
        private bool _canDelete;
        private bool _canPrint;
        private bool _canSaveAsDraft;
        private bool _allEvenNotOwner;
        private bool _allBasedOnLocationCreated;

        public bool canCreate { get; set; }
        public bool canModify { get; set; }
        public bool canDelete { get; set; }
        public bool canView { get; set; }
        public bool canList { get; set; }
        public bool canCancel { get; set; }
        public bool allowPriceChange { get; set; }
        public bool allowDiscChange { get; set; }
        public bool allowMarkupChange { get; set; }
    }
}
