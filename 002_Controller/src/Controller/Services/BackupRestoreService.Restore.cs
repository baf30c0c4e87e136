using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using ICSharpCode.SharpZipLib.Zip;

namespace Controller.Services
{
    public partial class BackupMetadata
    {
        /// <summary>Version of the SQL Server the backup was taken on ("" for an Access backup).</summary>
        public string SqlVersion { get; set; }
    }

    // Restoring a backup BackupDatabase took (frmRestore): the reverse of the backup.
    public partial class BackupRestoreService
    {
        /// <summary>Users of the company who may overwrite its data with a restore, with each one's overwrite flag by user code.</summary>
        public Tuple<System.Collections.Generic.List<UserProfileEntity>, System.Collections.Generic.Dictionary<int, bool>>
            getUsersForRestoreOverwriteAuth(string compCode)
        {
            var (users, flags) = ServiceRegistry.Resolve<ICompanyRepository>().getUsersForRestoreOverwriteAuth(compCode);
            return Tuple.Create(users, flags);
        }

        /// <summary>
        /// Restores the backup in backupPath. Access: DATA.ZIP is unpacked into the company folder (GlobalVars.dataPath +
        /// code) - the company overwriteCompCode when given, else the backup's own code, or (changeName, or that folder
        /// taken) the next free code of the same form. SQL Server: DATACS.ZIP is unpacked into the CSRestore folder and
        /// the database it holds is restored over the database of overwriteCompCode (the backup's year) when given,
        /// else under its own name. A missing backup
        /// file raises FileNotFoundException; a damaged archive InvalidDataException.
        /// </summary>
        public void RestoreDatabase(string backupPath, IProgress<string> progress, bool changeName, string overwriteCompCode)
        {
            BackupMetadata metadata = ReadBackupMetadata(backupPath) ?? new BackupMetadata();
            bool sql = GlobalVars.provider != Provider.access;
            string zipFile = Path.Combine(backupPath ?? "", sql ? m_dataCsZipFileName : m_dataZipFileName);
            if (!File.Exists(zipFile)) throw new FileNotFoundException("Backup file '" + zipFile + "' not found.", zipFile);
            var zip = new FastZip();
            string targetFolder = null;
            try
            {
                if (sql)
                {
                    if (changeName)
                        throw new InvalidOperationException("A SQL Server backup is restored over its own company; it cannot be restored under another name.");
                    string restoreFolder = Path.Combine(GlobalVars.dataPath ?? "", m_restorePath);
                    Directory.CreateDirectory(restoreFolder);
                    progress?.Report("Extracting backup ...");
                    zip.ExtractZip(zipFile, restoreFolder, null);
                    string bakFile = Path.Combine(restoreFolder, "DATACS.BKP");
                    progress?.Report("Restoring database of company '" + (string.IsNullOrWhiteSpace(overwriteCompCode) ? metadata.CompanyName : overwriteCompCode) + "' ...");
                    int.TryParse(metadata.FinYear, out int year);
                    Repo.restoreSqlBackup(bakFile, overwriteCompCode, year);
                    File.Delete(bakFile);
                }
                else
                {
                    string code = !string.IsNullOrWhiteSpace(overwriteCompCode) ? overwriteCompCode : restoreCode(metadata.CompanyCode, changeName);
                    targetFolder = (GlobalVars.dataPath ?? "") + code;
                    progress?.Report("Restoring data of company '" + metadata.CompanyName + "' ...");
                    zip.ExtractZip(zipFile, targetFolder, FastZip.Overwrite.Always, null, null, null, true);
                }
                foreach (string cfg in m_filesForBackUp)
                {
                    string src = Path.Combine(backupPath, cfg);
                    if (targetFolder != null && File.Exists(src)) File.Copy(src, Path.Combine(targetFolder, cfg), true);
                }
            }
            catch (ZipException ex)
            {
                throw new InvalidDataException(ex.Message, ex);
            }
            progress?.Report("Restore complete.");
        }

        // The backup's own company code, or - when a new name is asked for or its folder is taken - the next code of the
        // same form (the digits at its end counted up, width kept) whose folder does not exist yet.
        private static string restoreCode(string backupCode, bool changeName)
        {
            string code = string.IsNullOrWhiteSpace(backupCode) ? "0001" : backupCode.Trim();
            if (!changeName && !Directory.Exists((GlobalVars.dataPath ?? "") + code)) return code;
            Match m = Regex.Match(code, @"^(.*?)(\d+)$");
            string prefix = m.Success ? m.Groups[1].Value : code;
            string digits = m.Success ? m.Groups[2].Value : "0";
            long n = long.Parse(digits);
            string next;
            do next = prefix + (++n).ToString(new string('0', Math.Max(digits.Length, 1)));
            while (Directory.Exists((GlobalVars.dataPath ?? "") + next));
            return next;
        }
    }
}
