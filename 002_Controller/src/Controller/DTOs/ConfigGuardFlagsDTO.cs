/*
 * Carries seven boolean guards covering admin level, empty-password handling and put-key options;
 * each is false until set.
 */
namespace Controller.DTOs
{
    public class ConfigGuardFlagsDTO
    {
        public bool HasAdminEffLevel { get; set; }
        public bool EmptyPwdAdminNoPut { get; set; }
        public bool EmptyPwdNotAllowedInOtlvl { get; set; }
        public bool AllowEmptyPwdWhenRightP { get; set; }
        public bool HasUserNamePutKeyOpt { get; set; }
        public bool HasLEVELIDPutKeyOpt { get; set; }
        public bool HasAccessGrpIdPutKeyOpt { get; set; }
    }
}
