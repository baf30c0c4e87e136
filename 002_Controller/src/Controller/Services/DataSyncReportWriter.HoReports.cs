using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Enums;

namespace Controller.Services
{
    /// <summary>
    /// The text files the head-office data sync writes for the user (beside the program's error log,
    /// CommonFnc.errorLogPath): the duplicate vouchers found while saving, the voucher series whose
    /// configuration stops the sync, and the entries the branch office rejected. Each file is written anew
    /// and its path returned, for the screen to open.
    /// </summary>
    public partial class DataSyncReportWriter
    {
        /// <summary>Writes the duplicate-voucher lines the sync engine reported.</summary>
        public string WriteDuplicateVoucherLines(IReadOnlyList<string> lines)
            => writeFile("DataSyncDuplicateVouchers.txt", lines ?? new List<string>());

        /// <summary>Writes the errors (one a line) and returns the file's path.</summary>
        public string ShowErrorInFile(IReadOnlyList<string> errors)
            => writeFile("DataSyncErrors.txt", errors ?? new List<string>());

        /// <summary>
        /// Writes one line per entry the branch office rejected: a master as its type and name, a voucher as
        /// its type, series, date and number (type names through the given lookups).
        /// </summary>
        public string ShowDetailsOfRejectDataSync(IReadOnlyList<SyncRecordDTO> rejected, Func<int, string> masterTypeName, Func<int, string> vchTypeName)
        {
            var lines = new List<string>();
            foreach (SyncRecordDTO r in rejected ?? new List<SyncRecordDTO>())
            {
                if (r == null) continue;
                if (r.Kind == SyncEntityKind.Master)
                    lines.Add($"{masterTypeName?.Invoke(r.VmType)} : '{r.MasterName}'");
                else
                    lines.Add($"{vchTypeName?.Invoke(r.VmType)} :  Series-'{r.VchSrName}', Date-'{CommonFnc.formatDate(r.Date, false)}', and Voucher No.-'{r.VchNo}'");
            }
            return writeFile("DataSyncRejectedByBO.txt", lines);
        }

        private static string writeFile(string name, IEnumerable<string> lines)
        {
            string path = Path.Combine(Path.GetDirectoryName(CommonFnc.errorLogPath()), name);
            File.WriteAllLines(path, lines.ToArray());
            return path;
        }
    }
}
