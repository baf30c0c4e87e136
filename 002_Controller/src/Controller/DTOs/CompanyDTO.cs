/*
 * Holds a company's profile: its name, two address lines, a pin id with its description, location
 * codes, phone, mobile, email, website and fax, tax registration numbers, a contact person, the
 * inserting user and an activation key.
 */
using System;

namespace Controller.DTOs
{
    public partial class CompanyDTO
    {
        public string COMPNAME { get; set; }
        public string COMPADDRESS { get; set; }
        public string COMPADDRESS2 { get; set; }
        public int PINID { get; set; }
        public string PINDESCRIPTION { get; set; }
        public string CITYCODE { get; set; }
        public string STCODE { get; set; }
        public string COUNTRYCODE { get; set; }
        public string COMPPHONE { get; set; }
        public string COMPMOBILE { get; set; }
        public string COMPEMAIL { get; set; }
        public string COMPWEBSITE { get; set; }
        public string GSTNO { get; set; }
        public string PANNO { get; set; }
        public string CINNO { get; set; }
        public string COMPFAX { get; set; }
        public string CONTACTPERSON { get; set; }
        /// <summary>
        /// INSERTDATE is a non-nullable DateTime, so an unset value reads as DateTime.MinValue
        /// rather than null.
        /// </summary>
        public DateTime INSERTDATE { get; set; }
        public string UNAME { get; set; }
        public string ACTIVATIONKEY { get; set; }
    }
}
