using System;
using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The GST return files the engine is handed to keep (SaveGSTReturnFiles: a return downloaded from the
    /// portal, or a JSON file the user saved) and that the return screens and reports load back: one
    /// GSTR2AInfo row per file, EntryType = the return's record type as the screens name it (135 GSTR-2A,
    /// 136 GSTR-1, 138 GSTR-3B, 143 GSTR-2B, 175 GSTR-9 table 8A, 176 IMS, 191 TDS/TCS credit, 192 GSTR-9),
    /// SourceType = 0 downloaded automatically / 1 saved from a file, ExtTransId = the financial month (a
    /// quarter's: its last month), DestRef = the file's text, CreatedOn = when it was saved. The screens
    /// pass the source and record type where IGSTRepository's parameter names say month and year.
    /// </summary>
    public partial class GSTRepository
    {
        public const short GST_FILE_AUTO = 0;
        public const short GST_FILE_MANUAL = 1;

        private IEnumerable<GSTR2AInfoEntity> returnFiles(int mode, int recType)
            => oDbcontext.GSTR2AInfoSet.Where(f => f.EntryType == recType && f.SourceType == mode).ToList().OrderBy(f => f.ExtTransId);

        private static GeneralDTO fileDto(GSTR2AInfoEntity f) => new GeneralDTO { I1 = f.ExtTransId, S1 = f.DestRef ?? "", Date1 = f.CreatedOn };

        /// <summary>
        /// Keeps the file of the return for the financial month, over the one saved before from the same
        /// source; false for a month outside 1..12 or an empty file.
        /// </summary>
        public bool saveGSTReturnFile(int recType, int finMonth, bool autoDownloaded, string file)
        {
            if (finMonth < 1 || finMonth > 12 || string.IsNullOrWhiteSpace(file)) return false;
            short mode = autoDownloaded ? GST_FILE_AUTO : GST_FILE_MANUAL;
            foreach (var old in oDbcontext.GSTR2AInfoSet.Where(f => f.EntryType == recType && f.SourceType == mode && f.ExtTransId == finMonth).ToList())
                oDbcontext.GSTR2AInfoSet.Remove(old);
            DateTime now = DateTime.Now;
            oDbcontext.GSTR2AInfoSet.Add(new GSTR2AInfoEntity
            {
                EntryType = (short)recType, SourceType = mode, ExtTransId = (short)finMonth, DestRef = file, CreatedOn = now,
                LastModifiedOn = now, ReturnPeriod = now, DocDate1 = now, Timestamp = now, ModifiedOn = now
            });
            oDbcontext.SaveChanges();
            return true;
        }

        /// <summary>
        /// The saved files of the return (recType) from the source (mode: 0 downloaded, 1 saved from a
        /// file), by financial month: I1 the month, S1 the file, Date1 when it was saved. One form of file
        /// is kept, so includeAll lists the same files.
        /// </summary>
        public List<GeneralDTO> loadGSTR2AFile(int mode, int recType, bool includeAll = false)
            => returnFiles(mode, recType).Select(fileDto).ToList();

        /// <summary>
        /// As loadGSTR2AFile, for the financial months fromMonth..toMonth; a quarterly return (quarterly)
        /// is kept under the last month of its quarter.
        /// </summary>
        public List<GeneralDTO> loadGSTR2AFileNew(int fromMonth, int toMonth, int mode, int recType, bool quarterly)
            => returnFiles(mode, recType).Where(f => f.ExtTransId >= fromMonth && f.ExtTransId <= toMonth).Select(fileDto).ToList();

        /// <summary>Removes the file of the financial month from the source (mode) of the return (recType).</summary>
        public void deleteGSTR2AFile(int finMonth, int mode, int recType)
        {
            foreach (var f in returnFiles(mode, recType).Where(f => f.ExtTransId == finMonth).ToList()) oDbcontext.GSTR2AInfoSet.Remove(f);
            oDbcontext.SaveChanges();
        }
    }
}
