/*
 * Groups master-type control settings under named slots. Each slot is a separate
 * MasterTypeControlPermission reference that stays null until a caller assigns one.
 * MasterControlPermissions.get returns instances of this class, keyed by voucher type and series.
 */
namespace Domain.Users.UserPermissions
{
    public sealed class UserMasterControlPermission
    {
        private int _masterTypeId;
        private int _masterId;
        private int _masterControlGroup;
        private MasterTypeControlPermission _masterNameControl;
        private MasterTypeControlPermission _gstControl;
        private MasterTypeControlPermission _gstPanControl;
        private MasterTypeControlPermission _acNoControl;
        private MasterTypeControlPermission _supportControl;
        private MasterTypeControlPermission _supportControl2;
        private MasterTypeControlPermission _supportControl3;
        private MasterTypeControlPermission _supportControl4;
        private MasterTypeControlPermission _supportControl5;

        /// <summary>
        /// Each slot holds its own reference; if the same instance is assigned to two slots, it is
        /// shared, so a change made through one slot shows through the other.
        /// </summary>
        public MasterTypeControlPermission item { get; set; }
        public MasterTypeControlPermission itemGenerated { get; set; }
        public MasterTypeControlPermission account { get; set; }
        public MasterTypeControlPermission accountCr { get; set; }
        public MasterTypeControlPermission costcenter { get; set; }
        public MasterTypeControlPermission materialCenter { get; set; }
        public MasterTypeControlPermission targetMC { get; set; }
        public MasterTypeControlPermission billSundries { get; set; }
        public MasterTypeControlPermission saleType { get; set; }
    }
}
