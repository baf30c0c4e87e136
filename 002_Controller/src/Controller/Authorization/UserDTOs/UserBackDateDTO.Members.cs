using System;
using System.Collections.Generic;

namespace Controller.Authorization.UserDTOs
{
    /// <summary>
    /// The UserBackDateDTO members the program reads and sets.
    /// </summary>
    public partial class UserBackDateDTO
    {
        public bool allowBackDateEntry { get; set; }
        public bool checkWithSystemDate { get; set; }
        public string dateBasis { get; set; }
        public int defaultDays { get; set; }
        public int financialYear { get; set; }
        public int maxBackDateDays { get; set; }
        public object orderOfEntity { get; set; }
        public int vchSeriesCode { get; set; }
        public string vchSeriesName { get; set; }
        public string vchTypeName { get; set; }
        public int vchtype { get; set; }
    }
}
