using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MasterSyncGridRow members the program reads and sets.
    /// </summary>
    public partial class MasterSyncGridRow
    {
        public bool AllowCreateInBO { get; set; }
        public bool AllowModifyInBO { get; set; }
        public string MasterTypeName { get; set; }
        public bool SendHoCreationToBO { get; set; }
        public bool SendHoModificationToBO { get; set; }
        public int VMType { get; set; }
    }
}
