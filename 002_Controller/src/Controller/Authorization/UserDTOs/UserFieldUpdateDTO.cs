/*
 * Flags telling which areas of a user's rights an update touches, one per area: masters, vouchers,
 * config, reports, admin, profile, date edit and control rights. All eight start false.
 */
namespace Controller.Authorization.UserDTOs
{
    public class UserFieldUpdateDTO
    {
        public bool IsMasterUpdate { get; set; }

        public bool IsVoucherUpdate { get; set; }

        public bool IsConfigUpdate { get; set; }

        public bool IsReportUpdate { get; set; }
        public bool IsAdminUpdate { get; set; } = false;
        public bool IsProfileUpdate { get; set; } = false;

        public bool IsDateEditUpdate { get; set; } = false;
        public bool IsControlRightsUpdate { get; set; } = false;
    }
}
