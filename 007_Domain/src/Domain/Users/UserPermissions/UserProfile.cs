namespace Domain.Users.UserPermissions
{
    /// <summary>
    /// Unlike the other classes here this one is not sealed, so it can be subclassed.
    /// </summary>
    public class UserProfile
    {
        private int _userId;
        private bool _isValid;
        private string _userName;
        private string _displayName;
        private bool _isActive;
        private bool _canLogin;
    }
}
