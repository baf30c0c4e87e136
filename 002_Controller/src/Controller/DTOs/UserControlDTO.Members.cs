using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The UserControlDTO members the program reads and sets.
    /// </summary>
    public partial class UserControlDTO
    {
        public object FinYrs { get; set; }
        public string NodeCaption { get; set; }
        public string NodeKey { get; set; }
        public string OriginalCaption { get; set; }
        public short Rectype { get; set; }
        public string UserName { get { return userName; } set { userName = value; } }
    }
}
