using Domain.Enums;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// Login identity of one user as the user profile screen saves it.
    /// </summary>
    public class UserProfileDTO
    {
        public int userId { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public bool isSuperUser { get; set; }
    }

    /// <summary>
    /// One node of the menu tree and whether the user may open it.
    /// </summary>
    public class UserMenuPermissionsDTO
    {
        public string nodeCode { get; set; }
        public string parentNodeCode { get; set; }
        public string nodeName { get; set; }
        public EntityType recordType { get; set; }
        public int entityType { get; set; }
        public bool isAllowed { get; set; }
        public int orderOfEntity { get; set; }
    }

    public class UserVchPermissionsDTO
    {
        public EntityType recordType { get; set; }
        public int entityType { get; set; }
        public int orderOfEntity { get; set; }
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

    public class UserMasterPermissionsDTO
    {
        public EntityType recordType { get; set; }
        public int entityType { get; set; }
        public int orderOfEntity { get; set; }
        public bool canCreate { get; set; }
        public bool canModify { get; set; }
        public bool canDelete { get; set; }
        public bool canView { get; set; }
        public bool canList { get; set; }
    }

    public class UserReportPermissionsDTO
    {
        public EntityType recordType { get; set; }
        public int entityType { get; set; }
        public int orderOfEntity { get; set; }
        public bool canView { get; set; }
        public bool canPrint { get; set; }
    }

    /// <summary>
    /// Master controls of one voucher series and type, one MasterControl per master kind.
    /// </summary>
    public class UserMasterControlsDTO
    {
        public int vchSeriesCode { get; set; }
        public int vchtype { get; set; }
        public MasterControl account { get; set; }
        public MasterControl accountCr { get; set; }
        public MasterControl item { get; set; }
        public MasterControl itemsGenerated { get; set; }
        public MasterControl materialCenter { get; set; }
        public MasterControl targetMaterialCenter { get; set; }
        public MasterControl costcenter { get; set; }
        public MasterControl saleType { get; set; }
        public MasterControl billSundries { get; set; }
    }
}
