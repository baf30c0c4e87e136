using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The XmlMastersExportInfoDTO members the program reads and sets.
    /// </summary>
    public partial class XmlMastersExportInfoDTO
    {
        public string FileName { get; set; }
    }
}
