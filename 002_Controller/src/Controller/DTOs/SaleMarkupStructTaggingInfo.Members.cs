using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SaleMarkupStructTaggingInfo members the program reads and sets.
    /// </summary>
    public partial class SaleMarkupStructTaggingInfo
    {
        public string StructName { get; set; }
        public string WithEffectFrom { get; set; }
    }
}
