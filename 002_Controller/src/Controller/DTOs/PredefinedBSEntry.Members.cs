using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The PredefinedBSEntry members the program reads and sets.
    /// </summary>
    public partial class PredefinedBSEntry
    {
        public string AmtColLetter { get; set; }
        public string BSName { get; set; }
        public string Basis { get; set; }
    }
}
