using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The BDEPConfigDTO members the program reads and sets.
    /// </summary>
    public partial class BDEPConfigDTO
    {
        public string Add1 { get; set; }
        public string Add2 { get; set; }
        public string Add3 { get; set; }
        public string Add4 { get; set; }
        public int BDEPCode { get; set; }
        public string BDEPID { get; set; }
        public string ContactPerson { get; set; }
        public string EMail { get; set; }
        public string GSTNo { get; set; }
        public object ImageCtr { get; set; }
        public string ImageFilePath { get; set; }
        public string ImageLink { get; set; }
        public string Mobile { get; set; }
        public string Name { get; set; }
        public string PAN { get; set; }
        public string Pwd { get; set; }
        public string TIN { get; set; }
        public string TypeOfTrade { get; set; }
        public string WhatsAppNo { get; set; }
    }
}
