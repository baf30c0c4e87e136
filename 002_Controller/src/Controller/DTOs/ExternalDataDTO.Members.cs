using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ExternalDataDTO members the program reads and sets.
    /// </summary>
    public partial class ExternalDataDTO
    {
        public string AppName { get; set; }
        public bool CanDeleteKeyData { get; set; }
        public bool CanEditKeyData { get; set; }
        public int tmpKeyCode { get; set; }
        public int tmpKeyType { get; set; }
    }
}
