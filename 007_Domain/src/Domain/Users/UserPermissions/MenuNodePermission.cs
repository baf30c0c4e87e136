/*
 * Pairs a menu code with an on/off flag; a new node starts disabled, with a null code.
 */
namespace Domain.Users.UserPermissions
{
    public sealed class MenuNodePermission
    {
        private string _token;
        private string _sourceReportTokenId;
        private bool _isFavourite;
        private string _ownerFolderName;

        public string nodeCode { get; set; }
        public bool isEnabled { get; set; }
    }
}
