using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The MasterMappingDTO members the program reads and sets.
    /// </summary>
    public partial class MasterMappingDTO
    {
        public long MappedWithCode { get; set; }
        public string MappedWithName { get; set; }
        public int MasterType { get { return masterType; } set { masterType = value; } }
        public string Name { get; set; }
        public int SrNo { get; set; }
    }
}
