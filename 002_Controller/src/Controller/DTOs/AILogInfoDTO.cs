/*
 * Carries one processing log entry: its line number and id, input and output file names and paths,
 * request data, response or error text, status and timestamps.
 */
using System;

namespace Controller.DTOs
{
    /// <summary>
    /// Data Transfer Object for AILogInfo.
    /// </summary>    
    public partial class AILogInfoDTO
    {
        /// <summary>
        /// Status codes run from 0 to 5 without gaps, so a status int left at its default 0 reads
        /// as ST_PENDING.
        /// </summary>
        public const int ST_PENDING = 0;
        public const int ST_SCANNING = 1;
        public const int ST_READY = 2;
        public const int ST_ERROR = 3;
        public const int ST_PROCESSED = 4;
        public const int ST_DISMISSED = 5;

        /// <summary>
        /// The type codes are 1, 11 and 12, which are not contiguous.
        /// </summary>
        public const int OCR_TYPE = 1;
        public const int BANK_RECO_TYPE = 11;
        public const int BANK_RECO_LINE_TYPE = 12;

        private int aLineNo;
        private int aiLogId;
        private string aProcessData;
        private string aResponse;
        private string aError;
        private DateTime aProcessedDateTime;
        private int aStatus;
        private string aInputFilePath;
        private string aOutputFilePath;
        private string aInputFileName;
        private string aOutputFileName;
        private string aPath;
        private DateTime aCreateDateTime;
        private DateTime aUpdateDateTime;
    }
}
