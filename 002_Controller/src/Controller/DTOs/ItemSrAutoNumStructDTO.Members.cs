using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The ItemSrAutoNumStructDTO members the program reads and sets.
    /// </summary>
    public partial class ItemSrAutoNumStructDTO
    {
        public List<CompDetails> ComponentEntries { get; set; }
        public string StructureName { get; set; }
    }
}
