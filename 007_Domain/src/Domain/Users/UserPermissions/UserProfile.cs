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

        public int userId { get; set; }
        public bool isSuperUser { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        /// <summary>True when no user profile exists for the company, so every right is open.</summary>
        public bool noUserExists { get; set; }
        /// <summary>True when the user has to give login details (user authentication is on).</summary>
        public bool loginDetRequired { get; set; }
    }
}
