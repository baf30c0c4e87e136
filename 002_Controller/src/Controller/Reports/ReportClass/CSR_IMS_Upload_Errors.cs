/*
 * Lists the errors and warnings of an upload batch, one report line per recordset row. Each row is
 * read into an UploadError, which is kept in errors and supplies the line's values. The resulting
 * row is also kept in repData. reset creates both lists and reads the batch name and id from the
 * options, and it runs only when init receives options, so getSRRepData needs such an init first.
 * Errors are marked with the SUB_DETAILS effect and warnings are left plain.
 */
using SR = Controller.Reports.ReportClass.ScreenReportData;
using System;
using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    public class CSR_IMS_Upload_Errors : IScreenReport
    {
        RepOptionsDTO repOptions;
        List<SRFieldInfoDTO> fieldInfos;
        List<SRRepDataDTO> repData;
		string batchName;
		List<CSR_IMS_Upload_Errors.UploadError> errors;
		long batchId;

		/// <summary>
		/// Holds one upload error as read from the recordset. Values() gives its eight display
		/// values in the order of the layout.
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

            public UploadError(string fileName, string sheetName, int rowNo, string fieldName, string value, string message, long recordId, bool isWarning, int errorCode)
            {
                this.fileName = fileName; this.sheetName = sheetName; this.rowNo = rowNo; this.fieldName = fieldName; this.value = value;
                this.message = message; this.recordId = recordId; this.isWarning = isWarning; this.errorCode = errorCode;
            }

            public bool IsWarning { get { return isWarning; } }

            /// <summary>
            /// The error as a report line: file, sheet, row, field, value, message, type and code.
            /// </summary>
            public List<object> Values()
            {
                // The row number and error code are cast to long, matching the long values that
                // SR.Lng yields for the other count columns.
                return new List<object> { fileName, sheetName, (long)rowNo, fieldName, value, message, isWarning ? "Warning" : "Error", (long)errorCode };
            }
		}

        public RepOptionsDTO RepOpt { get { return repOptions; } set { repOptions = value; } }
        public List<SRFieldInfoDTO> FieldsInfo { get { return getFieldsInfo(); } }
        /// <summary>
        /// reset, and with it the creation of both lists, runs only for non-null options.
        /// </summary>
        public void init(RepOptionsDTO p_RepOpt) { repOptions = p_RepOpt; fieldInfos = null; if (p_RepOpt != null) reset(); }
        public bool generateReport() { return repOptions != null; }
        public List<ReportColumnInfo> getColumns() { return SR.Columns(getFieldsInfo()); }

        /// <summary>
        /// Recordset columns of an upload error: C1 file, C2 sheet, I1 row no., C3 field, C4 value,
        /// C5 message, I2 = 1 for a warning, I3 error code, L1 record id.
        /// </summary>
        void reset() { repData = new List<SRRepDataDTO>(); errors = new List<UploadError>(); batchName = repOptions.Text1; batchId = repOptions.tmpVchCode; }

        public List<SRFieldInfoDTO> getFieldsInfo()
        {
            // The order of these eight headings must match UploadError.Values().
            return fieldInfos ?? (fieldInfos = SR.Layout("File", "Sheet", "!Row", "Field", "Value", "Message", "Type", "!Code"));
        }

        public SRRepDataDTO getSRRepData(object recordset)
        {
            // Only I2 == 1 marks a warning; any other value in I2 counts as an error. I1 and I3
            // are narrowed to int.
            UploadError e = new UploadError(SR.Text(recordset, "C1"), SR.Text(recordset, "C2"), (int)SR.Lng(recordset, "I1"), SR.Text(recordset, "C3"),
                SR.Text(recordset, "C4"), SR.Text(recordset, "C5"), SR.Lng(recordset, "L1"), SR.Lng(recordset, "I2") == 1, (int)SR.Lng(recordset, "I3"));
            errors.Add(e);
            // An error gets the SUB_DETAILS effect; a warning gets 0.
            SRRepDataDTO row = SR.Row(e.Values(), e.IsWarning ? 0 : SpecialEffectsConstants.SPECIAL_EFFECTS_SUB_DETAILS);
            repData.Add(row);
            return row;
        }
	}
}
