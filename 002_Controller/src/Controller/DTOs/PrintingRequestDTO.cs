/*
 * Holds the settings for one print or preview request as public fields. These cover the entity,
 * the page range, the voucher, report and DSC payloads, the printer configuration and copy
 * details.
 */
using Domain.Enums;
using Domain.DTOs;

namespace Controller.DTOs
{
    public partial class PrintingRequestDTO
    {   public EntityType EntityType;

        public int EntityId;

        /// <summary>
        /// PageFrom and PageTo are short, so a page number above 32767 cannot be stored.
        /// </summary>
        public short PageFrom;

        public short PageTo;

        public string DataString;

        public VchRequestDTO VchRequestDTO;

        public ReportRequestDTO ReportRequestDTO;

        public string CompanyName;

        public bool isPreview;

        public bool isDuplicate;

        public string PrinterName;
        
        public bool oritation;
        
        public DSCRequestDTO DSCRequestDTO;
        
        public PrinterConfigDTO PrinterConfigDTO;

        public int CopyCounter;
        
        public int Height;
        
        public string DataFilePath;
        
        public string NewTimeStamp;
        
        public CopyTitleDTO copyTitleDTO;
    }
}
