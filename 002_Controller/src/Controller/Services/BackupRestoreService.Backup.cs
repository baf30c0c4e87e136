using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Controller.Constants;
using Controller.Interfaces;
using Controller.Registry;
using ICSharpCode.SharpZipLib.Zip;

namespace Controller.Services
{
    /// <summary>What a backup folder's marker file (DISK1.DB / DISK1.CS) says about the backup in it.</summary>
    public partial class BackupMetadata
    {
        public bool IsValid { get => m_IsValid; set => m_IsValid = value; }
        public string AppVersion { get => m_AppVersion; set => m_AppVersion = value; }
        public string DbVersion { get => m_DbVersion; set => m_DbVersion = value; }
        public string CompanyCode { get => m_CompanyCode; set => m_CompanyCode = value; }
        public string CompanyName { get => m_CompanyName; set => m_CompanyName = value; }
        public string BackupDate { get => m_BackupDate; set => m_BackupDate = value; }
        public string MachineName { get => m_MachineName; set => m_MachineName = value; }
        public string UserName { get => m_UserName; set => m_UserName = value; }
        public string Remarks { get => m_Remarks; set => m_Remarks = value; }
        /// <summary>First year of the financial year backed up; "0" for all years.</summary>
        public string FinYear { get; set; }
    }

    // Taking a company's backup: the data (Access: the company folder's files; SQL Server: a database
    // backup made on the server) zipped into the backup folder with the marker file describing it.
    public partial class BackupRestoreService
    {
        /// <summary>Whether a file can be written and removed in the folder; false with the reason otherwise.</summary>
        public (bool, string) CheckAccessOnServerPath(string path)
        {
            try
            {
                string probe = Path.Combine(path, "bkp" + Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return (true, "");
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>The marker file of the backup in the folder (DISK1.CS, DISK1.DB or DISK1), null when there is none.</summary>
        public BackupMetadata ReadBackupMetadata(string backupPath)
        {
            string marker = new[] { m_backUpPath2023, m_backUpPath, "DISK1" }
                .Select(n => Path.Combine(backupPath ?? "", n)).FirstOrDefault(File.Exists);
            if (marker == null) return null;
            var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in File.ReadAllLines(marker))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            string get(string key) => values.TryGetValue(key, out string v) ? v : "";
            return new BackupMetadata
            {
                IsValid = values.Count > 0,
                CompanyCode = get("CompanyCode"), CompanyName = get("CompanyName"), FinYear = get("FinYear"),
                BackupDate = get("BackupDate"), MachineName = get("MachineName"), UserName = get("UserName"),
                AppVersion = get("AppVersion"), DbVersion = get("DbVersion"), Remarks = get("Remarks"), SqlVersion = get("SqlVersion")
            };
        }

        /// <summary>
        /// Backs the company up into backupPath. Access: the files of its data folder (GlobalVars.dataPath + code, without
        /// the engine's temporary files and migrator backups) go into DATA.ZIP; SQL Server: the database is backed up
        /// on the server into the shared folder (or the backup folder) and that file goes into DATACS.ZIP. The marker
        /// file (DISK1.DB / DISK1.CS) records company, year and time; the configuration files kept beside the data
        /// are copied along.
        /// </summary>
        public void BackupDatabase(string backupPath, string compCode, string fyLabel, IProgress<string> progress, string compName, string sharedFolder)
        {
            // A backup of the open company is logged in its database under the company code (the key the start-up
            // backup reminder reads): its start, then whether it succeeded and the size of what was written. A log
            // that cannot be written leaves the backup itself to go on.
            IBackupLogRepository log = ServiceRegistry.IsRegistered<IBackupLogRepository>() && string.Equals(compCode, GlobalVars.compCode, StringComparison.OrdinalIgnoreCase)
                ? ServiceRegistry.Resolve<IBackupLogRepository>() : null;
            try { log?.InsertBackupLogStart("Manual", Environment.MachineName, GlobalVars.productReleaseVersion ?? "", compCode, false, DateTime.Now); }
            catch (Exception) { log = null; }
            bool done = false;
            try
            {
                writeBackup(backupPath, compCode, fyLabel, progress, compName, sharedFolder);
                done = true;
            }
            finally
            {
                long size = done ? new DirectoryInfo(backupPath).GetFiles().Sum(f => f.Length) : 0;
                log?.UpdateBackupLogStatus(compCode, done, DateTime.Now, 0, GlobalVars.currUser ?? "", size);
            }
        }

        private void writeBackup(string backupPath, string compCode, string fyLabel, IProgress<string> progress, string compName, string sharedFolder)
        {
            Directory.CreateDirectory(backupPath);
            string dataFolder = (GlobalVars.dataPath ?? "") + compCode;
            bool sql = GlobalVars.provider != Provider.access;
            // the screen's label "F.Y. : 2024-25" (or "2024-25") gives its first year; "All F.Y." none
            string fy = fyLabel ?? "";
            string year = new string(fy.Substring(fy.IndexOf(':') + 1).Trim().TakeWhile(char.IsDigit).ToArray());
            var zip = new FastZip();
            if (sql)
            {
                // The chosen company's database of that year (its latest year for all years): one database per backup.
                if (year.Length != 4) year = new CompanyService().getAllFinYears(compCode).Select(int.Parse).DefaultIfEmpty(GlobalVars.curFy).Max().ToString();
                string dbName = Repo.getSqlDatabaseName(compCode, int.Parse(year));
                string bakFolder = string.IsNullOrWhiteSpace(sharedFolder) ? backupPath : sharedFolder;
                string bakFile = Path.Combine(bakFolder, "DATACS.BKP");
                progress?.Report("Backing up database '" + dbName + "' ...");
                Repo.getDataTable("BACKUP DATABASE [" + dbName.Replace("]", "]]") + "] TO DISK = @p0 WITH INIT", bakFile);
                progress?.Report("Compressing backup ...");
                zip.CreateZip(Path.Combine(backupPath, m_dataCsZipFileName), bakFolder, false, "DATACS\\.BKP$");
                if (!string.Equals(Path.GetFullPath(bakFolder).TrimEnd('\\', '/'), Path.GetFullPath(backupPath).TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase))
                    File.Delete(bakFile);
            }
            else
            {
                progress?.Report("Compressing data of company '" + compName + "' ...");
                string excludeFiles = string.Join(";", m_excludeExtensions.Select(e => "-\\" + e.Replace("$", "\\$") + "$"));
                string excludeDirs = string.Join(";", m_excludeFolders.Select(d => "-" + d + "$"));
                zip.CreateZip(Path.Combine(backupPath, m_dataZipFileName), dataFolder, true, excludeFiles, excludeDirs);
            }
            foreach (string cfg in m_filesForBackUp)
            {
                string src = Path.Combine(dataFolder, cfg);
                if (File.Exists(src)) File.Copy(src, Path.Combine(backupPath, cfg), true);
            }
            File.WriteAllLines(Path.Combine(backupPath, sql ? m_backUpPath2023 : m_backUpPath), new[]
            {
                "CompanyCode=" + compCode,
                "CompanyName=" + compName,
                "FinYear=" + (year.Length == 4 ? year : "0"),
                "BackupDate=" + DateTime.Now.ToString("dd-MM-yyyy HH:mm"),
                "MachineName=" + Environment.MachineName,
                "UserName=" + (GlobalVars.currUser ?? ""),
                "SqlVersion=" + (sql ? GetInstalledSqlVersion() : ""),
            });
            progress?.Report("Backup complete.");
        }
    }
}
