namespace Domain.Users.UserPermissions
{
    /// <summary>
    /// Back-dating settings for a voucher type, keyed by its id and group.
    /// </summary>
    public sealed class UserVchBackDatePermission
    {
        private int _d0;
        private int _d1;
        private bool _option1;
        private int _voucherTypeId;
        private bool _isVchDateEditable;
        private int _voucherTypeGroup;
    }
}
