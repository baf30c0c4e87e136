using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The CompanyDTO members the program reads and sets.
    /// </summary>
    public partial class CompanyDTO
    {
        public string Address { get; set; }
        public DateTime BooksStart { get; set; }
        public string CIN { get; set; }
        public string City { get; set; }
        public string CompanyName { get; set; }
        public string Country { get; set; }
        public int DateType { get; set; }
        public string Email { get; set; }
        public string GSTNo { get; set; }
        public string ITPAN { get; set; }
        public string MSMEType { get; set; }
        public string PinCode { get; set; }
        public string PrintName { get; set; }
        public string ShortName { get; set; }
        public string State { get; set; }
        public string TelNo { get; set; }
        public string UdyamNo { get; set; }
    }
}
