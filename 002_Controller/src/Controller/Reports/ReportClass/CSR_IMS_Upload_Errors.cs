using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report that lists the errors from one upload batch, named by batchName and batchId.
    /// </summary>
    public class CSR_IMS_Upload_Errors : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        List<SRRepDataDTO> repData;
		string batchName;
		List<CSR_IMS_Upload_Errors.UploadError> errors;
		long batchId;

		/// <summary>
		/// One upload error located by file, sheet, row and field. isWarning keeps warnings apart
		/// from errors.
		/// </summary>
		private class UploadError
		{
			string fileName;
			string sheetName;
			int rowNo;
			string fieldName;
			string value;
			string message;
			long recordId;
			bool isWarning;
			int errorCode;
		}
	}
}
