using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SaleDiscStructTaggingInfo members the program reads and sets.
    /// </summary>
    public partial class SaleDiscStructTaggingInfo
    {
        public string StructName { get; set; }
        public string WithEffectFrom { get; set; }
    }
}
