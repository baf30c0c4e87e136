using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The PurcDiscStructTaggingInfo members the program reads and sets.
    /// </summary>
    public partial class PurcDiscStructTaggingInfo
    {
        public string StructName { get; set; }
        public string WithEffectFrom { get; set; }
    }
}
