using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MobileUserListItemDTO members the program reads and sets.
    /// </summary>
    public partial class MobileUserListItemDTO
    {
        public int RecType { get; set; }
        public string RecTypeDisplay { get; set; }
        public string UserName { get { return userName; } set { userName = value; } }
    }
}
