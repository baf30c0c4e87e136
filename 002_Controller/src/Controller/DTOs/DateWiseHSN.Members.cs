using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The DateWiseHSN members the program reads and sets.
    /// </summary>
    public partial class DateWiseHSN
    {
        public string HSN { get; set; }
        public string SrNo { get; set; }
        public DateTime wef { get; set; }
    }
}
