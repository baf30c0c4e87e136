using System;

namespace Heimdall.Licensing
{
    /// <summary>
    /// One row of the server's user list, as returned by getUsersWithAll /
    /// validateUserIdentity (usersInfo).
    /// 
    /// Type is "normal" or "rdp".
    /// </summary>
    public class UserSlotIdentity
    {
        /// <summary>
        /// Known values of Type.
        /// </summary>
        public const string TypeNormal = "normal";
        public const string TypeRdp = "rdp";

        public string Type { get; set; }
        public string UserName { get; set; }
        public string MacId { get; set; }
        public string Email { get; set; }
        public string CreatedAt { get; set; }
        public string LastLoggedInAt { get; set; }
        /// <summary>
        /// These default to false and 0 when omitted, so slot 0 alone proves nothing.
        /// </summary>
        public bool IsCurrentMachine { get; set; }
        public int SlotIndex { get; set; }
    }
}
