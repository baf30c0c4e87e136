using System;

namespace Controller.Enum
{
    /// <summary>
    /// Numbers 0 and 1 may be stored as is. Keep them fixed when adding members.
    /// </summary>
    public enum EWayBillType
    {
        GeneratedBySelf = 0,  
        GeneratedByOthers = 1,
        /// <summary>
        /// The names the sidebar uses for the same two kinds.
        /// </summary>
        Self = GeneratedBySelf,
        OtherTransporter = GeneratedByOthers
    }
}
