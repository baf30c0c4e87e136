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

        public int vchType { get; set; }
        public int vchSeriesCode { get; set; }
        public bool allowBackDateEntry { get; set; }
        /// <summary>How many days before the reference date an entry may be dated; 0 sets no limit.</summary>
        public int maxBackDateDays { get; set; }
        /// <summary>True: days count back from the system date; false: from the last voucher's date.</summary>
        public bool checkWithSystemDate { get; set; }
        /// <summary>The financial year the rule was set for; 0 applies to every year.</summary>
        public int financialYear { get; set; }
    }
}
