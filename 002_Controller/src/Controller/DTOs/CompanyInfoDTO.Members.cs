using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CompanyInfoDTO members the program reads and sets.
    /// </summary>
    public partial class CompanyInfoDTO
    {
        /// <summary>
        /// The company code: the name of its data folder / database.
        /// </summary>
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Financial years held, e.g. "2023-24, 2024-25".
        /// </summary>
        public string CompFYStr { get; set; }
        public string GSTNo { get; set; }
        public string LastLogin { get; set; }
        public string dataFilePath { get; set; }
        public string GUID { get; set; }
    }
}
