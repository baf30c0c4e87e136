using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The PrintingRequestDTO members the program reads and sets.
    /// </summary>
    public partial class PrintingRequestDTO
    {
        public int accPrintStyle { get; set; }
        public Domain.DTOs.DSCRequestDTO dscRequestDTO { get; set; }
        public object entity { get; set; }
        public string formatName { get; set; }
        public int noOfCopies { get; set; }
        public string outputFilePath { get; set; }
        public string printTitle { get; set; }
        public object printerConfig { get; set; }
        public short repId { get; set; }
        public int titleForNoOfCopies { get; set; }
        public bool updateFileName { get; set; }
        public VchRequestDTO vchRequest { get; set; }
    }
}
