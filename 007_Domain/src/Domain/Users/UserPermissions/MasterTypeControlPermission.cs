/*
 * A mutable bag of control settings for one master type, made of auto-properties with no checks.
 * Each starts at its type's default, so masterCode and masterGrpCode are 0 until set.
 */
using Domain.Enums;

namespace Domain.Users.UserPermissions
{
    public sealed class MasterTypeControlPermission
    {
        private bool _masterTypeRequired;
        private MasterControlType _type;
        private MasterControlType _type2;
        private int _maxLength;
        private int _conditionalRequired;
        private int _minLength;

        public bool applyControlsOnMasters { get; set; }
        public MasterControlType masterAllowed { get; set; }
        public MasterControlType masterGroupAllowed { get; set; }
        public int masterCode { get; set; }
        public int masterGrpCode { get; set; }
        public _utils.MasterType masterType { get; set; }
    }
}
