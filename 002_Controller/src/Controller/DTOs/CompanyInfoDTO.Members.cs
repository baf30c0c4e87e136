using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CompanyInfoDTO members the program reads and sets.
    /// </summary>
    public partial class CompanyInfoDTO
    {
        public int Code { get; set; }
        public string Name { get; set; }
    }
}
