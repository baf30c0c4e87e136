using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The Descriptions members the program reads and sets.
    /// </summary>
    public partial class Descriptions
    {
        public string Desc1 { get; set; }
        public string Desc10 { get; set; }
        public string Desc2 { get; set; }
        public string Desc3 { get; set; }
        public string Desc4 { get; set; }
        public string Desc5 { get; set; }
        public string Desc6 { get; set; }
        public string Desc7 { get; set; }
        public string Desc8 { get; set; }
        public string Desc9 { get; set; }
        public int Length { get; set; }
    }
}
