namespace Controller.Authorization.UserDTOs
{
    public partial class UserMapDTO
    {
        /// <summary>
        /// Set when the password given for a user already in the store does not match.
        /// </summary>
        public bool authFailed { get; set; }

        public string errorMessage { get; set; }

        /// <summary>
        /// Rights of the (last) user mapped, read back from the store, for the session that signs that user in.
        /// </summary>
        public Domain.Users.UserPermissions.UserContext userContext { get; set; }
    }
}
