using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The PurcMarkupStructTaggingInfo members the program reads and sets.
    /// </summary>
    public partial class PurcMarkupStructTaggingInfo
    {
        public string StructName { get; set; }
        public string WithEffectFrom { get; set; }
    }
}
