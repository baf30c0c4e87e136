namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// Outcome of mapping existing users into the company's user store.
    /// </summary>
    public partial class UserMapDTO
    {
        public bool userSaved { get; set; }
    }
}
