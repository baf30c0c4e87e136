using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BCNAutoStructDTO members the program reads and sets.
    /// </summary>
    public partial class BCNAutoStructDTO
    {
        public List<BCNStructComponentDTO> ComponentEntries { get; set; }
        public string StructureName { get; set; }
    }
}
