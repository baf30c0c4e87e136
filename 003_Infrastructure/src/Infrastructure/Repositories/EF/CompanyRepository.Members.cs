// The members of CompanyRepository (ICompanyRepository), following the interface and its callers in
// 004 (SelectCompanyViewModel, CompLoginServices, CompanyKeepAliveService, TopBarViewModel, frmBackupMasterViewModel).
// Company list: on SQL Server one database per company and year (ContextFactory's naming), on Access one folder per
// company under the data path with one file per year (ContextFactory.GetAccessFilePath). The company's own records
// (settings, configuration, details, flags, options) are rows of its Config table; the key-value cache is CacheStore.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Controller.BusyObjects;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;
using Infrastructure.Initializer;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF
{
    public partial class CompanyRepository
    {
        /// <summary>
        /// Config record types of the company's own records (101-111 are taken by the other repositories).
        /// </summary>
        public const short RECTYPE_COMP_SETTINGS = 112;
        public const short RECTYPE_COMPANY_CONFIG = 113;
        public const short RECTYPE_COMP_INFO = 114;
        public const short RECTYPE_BDEP_CONFIG = 115;
        public const short RECTYPE_COMP_FLAGS = 116;
        public const short RECTYPE_COMP_OPTIONS = 117;
        /// <summary>The Voucher Audit Configuration page's rows (Code 0, JSON).</summary>
        public const short RECTYPE_VCH_AUDIT_CONFIG = 273;

        /// <summary>Codes of the RECTYPE_COMP_FLAGS rows.</summary>
        public const int FLAG_POS_BILLING = 1;
        public const int FLAG_SHOW_SP_FROM_PP = 2;
        public const int FLAG_DO_NOT_MAINTAIN_STK_BAL = 3;
        public const int FLAG_LAST_LOGIN = 4;
        public const int FLAG_BUSYMAGIC = 5;

        private static IMasterDbContext db => ContextFactory.GetDbContext();

        private static bool isAccessProvider => GlobalVars.provider == 1;

        #region Config rows of the open company

        private static string getConfigValue(IMasterDbContext ctx, short recType, int code)
            => ctx.ConfigSet.Where(c => c.RecType == recType && c.Code == code).Select(c => c.Value).FirstOrDefault();

        private static void setConfigValue(IMasterDbContext ctx, short recType, int code, string value)
        {
            var row = ctx.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
            if (row == null)
                ctx.ConfigSet.Add(new ConfigEntity { RecType = recType, Code = code, Value = value });
            else
                row.Value = value;
            ctx.SaveChanges();
        }

        private static void removeConfigValue(IMasterDbContext ctx, short recType, int code)
        {
            var row = ctx.ConfigSet.FirstOrDefault(c => c.RecType == recType && c.Code == code);
            if (row == null) return;
            ctx.ConfigSet.Remove(row);
            ctx.SaveChanges();
        }

        private static bool getFlag(int code) => getConfigValue(db, RECTYPE_COMP_FLAGS, code) == "1";

        private static void setFlag(int code, bool value) => setConfigValue(db, RECTYPE_COMP_FLAGS, code, value ? "1" : "0");

        #endregion

        #region Company list

        /// <summary>
        /// One company found in the store: its code and the years it has a database for, ascending.
        /// </summary>
        internal sealed class CompanyYears
        {
            public string Code;
            public List<int> Years = new List<int>();
            public string Folder;
        }

        /// <summary>
        /// SQL Server credentials of the credentials file, with the server and login overridden when given.
        /// </summary>
        private static string masterConnectionString(string serverName, string sqlLogin)
        {
            SqlDTO cred = FileReader.getSqlCredentials();
            string server = string.IsNullOrEmpty(serverName) ? cred?.serverName : serverName;
            string login = string.IsNullOrEmpty(sqlLogin) ? cred?.sqlUserName : sqlLogin;
            string password = cred != null && string.Equals(login, cred.sqlUserName, StringComparison.OrdinalIgnoreCase) ? cred.sqlPassword : "";
            return ContextFactory.GetSqlMasterConnectionString(server, login, password);
        }

        private static string companyConnectionString(string masterConnection, string code, int year)
            => new SqlConnectionStringBuilder(masterConnection) { InitialCatalog = ContextFactory.GetSqlDatabaseName(code, year) }.ConnectionString;

        /// <summary>
        /// Matches the SQL Server database names that ContextFactory gives a company and year.
        /// </summary>
        private static Regex sqlDatabaseNamePattern()
        {
            string sample = new SqlConnectionStringBuilder(string.Format(ContextFactory.sqlConnectionTemplate, "\u0001", "\u0002")).InitialCatalog;
            string pattern = Regex.Escape(sample).Replace("\u0001", "(?<code>.+?)").Replace("\u0002", "(?<year>\\d{4})");
            return new Regex("^" + pattern + "$", RegexOptions.IgnoreCase);
        }

        private static readonly Regex accessYearFilePattern = new Regex(
            "^" + Regex.Escape(ContextFactory.AccessYearFileFormat).Replace("\\{0}", "(?<year>\\d{4})") + "$", RegexOptions.IgnoreCase);

        /// <summary>
        /// The companies of the store with their years. SQL Server: the databases named as ContextFactory
        /// names them (only online ones unless includeOffline). Access: the folders of the data path that
        /// hold year files.
        /// </summary>
        internal static List<CompanyYears> scanCompanies(bool access, string dataPath, string masterConnection, bool includeOffline)
        {
            var found = new Dictionary<string, CompanyYears>(StringComparer.OrdinalIgnoreCase);
            if (access)
            {
                if (string.IsNullOrEmpty(dataPath) || !Directory.Exists(dataPath)) return new List<CompanyYears>();
                foreach (string dir in Directory.GetDirectories(dataPath))
                {
                    var c = new CompanyYears { Code = Path.GetFileName(dir), Folder = dir };
                    foreach (string f in Directory.GetFiles(dir))
                    {
                        Match m = accessYearFilePattern.Match(Path.GetFileName(f));
                        if (m.Success) c.Years.Add(int.Parse(m.Groups["year"].Value));
                    }
                    if (c.Years.Count > 0) found[c.Code] = c;
                }
            }
            else
            {
                Regex pattern = sqlDatabaseNamePattern();
                using (var conn = new SqlConnection(masterConnection))
                using (var cmd = new SqlCommand("SELECT name, state_desc FROM sys.databases WHERE database_id > 4", conn))
                {
                    conn.Open();
                    using (var r = cmd.ExecuteReader())
                        while (r.Read())
                        {
                            Match m = pattern.Match(r.GetString(0));
                            if (!m.Success) continue;
                            if (!includeOffline && !string.Equals(r.GetString(1), "ONLINE", StringComparison.OrdinalIgnoreCase)) continue;
                            string code = m.Groups["code"].Value;
                            if (!found.TryGetValue(code, out CompanyYears c)) found[code] = c = new CompanyYears { Code = code };
                            c.Years.Add(int.Parse(m.Groups["year"].Value));
                        }
                }
            }
            foreach (var c in found.Values) c.Years.Sort();
            return found.Values.OrderBy(c => c.Code, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Runs work on a context of another company's database (its latest year unless year is given).
        /// </summary>
        internal static T withCompanyContext<T>(CompanyYears c, string masterConnection, Func<IMasterDbContext, T> work, int year = 0)
        {
            int y = year > 0 ? year : c.Years.Last();
            IMasterDbContext ctx;
            if (c.Folder != null)
                ctx = ContextFactory.openAccessFile(Path.Combine(c.Folder, string.Format(ContextFactory.AccessYearFileFormat, y)));
            else
                ctx = new SqlServerDbContext(companyConnectionString(masterConnection, c.Code, y));
            using (ctx)
                return work(ctx);
        }

        private static string fyLabel(int year) => year + "-" + ((year + 1) % 100).ToString("00");

        /// <summary>
        /// The list entry of a company: code, name and GSTIN from its details record, the GUID from its
        /// configuration, its years and last login. A company whose database cannot be read is listed under its code.
        /// </summary>
        internal static CompanyInfoDTO toCompanyInfo(CompanyYears c, string masterConnection)
        {
            var info = new CompanyInfoDTO();
            string name = c.Code, gst = "", lastLogin = "", guid = "";
            try
            {
                withCompanyContext(c, masterConnection, ctx =>
                {
                    CompanyDTO det = readCompanyDetails(ctx);
                    if (!string.IsNullOrWhiteSpace(det?.COMPNAME)) name = det.COMPNAME;
                    gst = det?.GSTNO ?? "";
                    lastLogin = getConfigValue(ctx, RECTYPE_COMP_FLAGS, FLAG_LAST_LOGIN) ?? "";
                    string config = getConfigValue(ctx, RECTYPE_COMPANY_CONFIG, 0);
                    guid = string.IsNullOrWhiteSpace(config) ? "" : (string)XElement.Parse(config).Element("compGUID") ?? "";
                    return true;
                });
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                // Unreadable company database: listed under its code.
            }
            info.Code = c.Code;
            info.Name = name;
            info.CompFYStr = string.Join(", ", c.Years.Select(fyLabel));
            info.GSTNo = gst;
            info.LastLogin = lastLogin;
            info.dataFilePath = c.Folder ?? "";
            info.GUID = guid;
            return info;
        }

        private static CompanyDTO readCompanyDetails(IMasterDbContext ctx)
        {
            string json = getConfigValue(ctx, RECTYPE_COMP_INFO, 0);
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<CompanyDTO>(json);
        }

        public List<CompanyInfoDTO> getCompanyList(out string environmentError, string serverName = "", string SQLLogin = "", bool listBackupFYCompForcefully = false)
        {
            environmentError = "";
            string master = isAccessProvider ? null : masterConnectionString(serverName, SQLLogin);
            try
            {
                return scanCompanies(isAccessProvider, GlobalVars.dataPath, master, listBackupFYCompForcefully)
                    .Select(c => toCompanyInfo(c, master)).ToList();
            }
            catch (Exception ex) when (ex is SqlException || ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException || ex is ArgumentException)
            {
                environmentError = ex.Message;
                return new List<CompanyInfoDTO>();
            }
        }

        /// <summary>
        /// Companies in which the login has a user profile.
        /// </summary>
        public List<CompanyInfoDTO> getCompList(string Login) => getCompListCS(Login, "", "");

        public List<CompanyInfoDTO> getCompListCS(string Login, string serverName, string SQLLogin)
        {
            string master = isAccessProvider ? null : masterConnectionString(serverName, SQLLogin);
            var result = new List<CompanyInfoDTO>();
            foreach (CompanyYears c in scanCompanies(isAccessProvider, GlobalVars.dataPath, master, false))
            {
                bool hasUser;
                try
                {
                    hasUser = withCompanyContext(c, master, ctx => ctx.UserProfileSet.Any(u => u.userName == Login));
                }
                catch (Exception ex) when (!(ex is OutOfMemoryException))
                {
                    hasUser = false;
                }
                if (hasUser) result.Add(toCompanyInfo(c, master));
            }
            return result;
        }

        private static CompanyYears findCompany(string codeOrName, string serverName = "", bool includeOffline = true)
        {
            string master = isAccessProvider ? null : masterConnectionString(serverName, "");
            var all = scanCompanies(isAccessProvider, GlobalVars.dataPath, master, includeOffline);
            CompanyYears c = all.FirstOrDefault(x => string.Equals(x.Code, codeOrName, StringComparison.OrdinalIgnoreCase));
            if (c != null) return c;
            foreach (CompanyYears x in all)
            {
                try
                {
                    if (withCompanyContext(x, master, ctx => string.Equals(readCompanyDetails(ctx)?.COMPNAME, codeOrName, StringComparison.OrdinalIgnoreCase)))
                        return x;
                }
                catch (Exception ex) when (!(ex is OutOfMemoryException))
                {
                }
            }
            return null;
        }

        /// <summary>
        /// The years (as text, ascending) the company has a database for; databaseName is the company
        /// code (the open company when empty).
        /// </summary>
        public List<string> getAllFinYears(string sqlServerName, string databaseName = "")
        {
            string code = string.IsNullOrEmpty(databaseName) ? ContextFactory.compCode : databaseName;
            string master = isAccessProvider ? null : masterConnectionString(sqlServerName, "");
            CompanyYears c = scanCompanies(isAccessProvider, GlobalVars.dataPath, master, true)
                .FirstOrDefault(x => string.Equals(x.Code, code, StringComparison.OrdinalIgnoreCase));
            return c == null ? new List<string>() : c.Years.Select(y => y.ToString()).ToList();
        }

        /// <summary>
        /// Size of all the company's year databases: the files of its folder on Access, the data and log
        /// files on SQL Server. Called as the company list calls it: the company's code, then its folder (empty on SQL Server).
        /// </summary>
        public long getCompanyDataSizeBytes(string compCode, string dataFilePath)
        {
            if (isAccessProvider)
            {
                string folder = string.IsNullOrEmpty(dataFilePath) ? ContextFactory.GetAccessCompanyFolder(GlobalVars.dataPath, compCode) : dataFilePath;
                return Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length) : 0;
            }
            return companyDatabaseNames(compCode).Sum(sqlDataSizeBytes);
        }

        /// <summary>
        /// Size of the company's database of one financial year: its file on Access, its data and log files on SQL Server.
        /// </summary>
        public long getYearDataSizeBytes(string compCode, int year)
        {
            if (!isAccessProvider) return sqlDataSizeBytes(ContextFactory.GetSqlDatabaseName(compCode, year));
            string file = ContextFactory.GetAccessFilePath(compCode, year);
            return File.Exists(file) ? new FileInfo(file).Length : 0;
        }

        private static long sqlDataSizeBytes(string dbName)
        {
            using (var conn = new SqlConnection(masterConnectionString("", "")))
            using (var cmd = new SqlCommand("SELECT ISNULL(SUM(CAST(size AS BIGINT)), 0) FROM sys.master_files WHERE database_id = DB_ID(@p0)", conn))
            {
                cmd.Parameters.AddWithValue("@p0", dbName);
                conn.Open();
                return Convert.ToInt64(cmd.ExecuteScalar()) * 8192;
            }
        }

        /// <summary>
        /// SQL Server database names of every year of a company.
        /// </summary>
        private static List<string> companyDatabaseNames(string code)
        {
            CompanyYears c = findCompany(code);
            return c == null ? new List<string>() : c.Years.Select(y => ContextFactory.GetSqlDatabaseName(c.Code, y)).ToList();
        }

        private static void execMaster(string sql, params object[] args)
        {
            using (var conn = new SqlConnection(masterConnectionString("", "")))
            using (var cmd = new SqlCommand(sql, conn))
            {
                for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                conn.Open();
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Bracketed SQL Server identifier of a database name (names cannot be parameters).
        /// </summary>
        private static string quoteName(string name) => "[" + name.Replace("]", "]]") + "]";

        #endregion

        #region Create, modify, copy, rename, delete

        /// <summary>
        /// Stores the details the company form edits (name, print and short name, address, contact, tax
        /// numbers, books start) in the open company: its details record, settings and configuration.
        /// copyUsersFromLatestComp (004 passes the provider) and dbPrefix (the data path) change nothing
        /// else: no other company is read and the company's users stay as they are.
        /// </summary>
        public bool modifyCompany(CompanyDTO inputCompDTO, ref string message, bool copyUsersFromLatestComp, string dbPrefix = "")
        {
            try
            {
                storeDetails(db, inputCompDTO);
                message = "Company modified.";
                return true;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.Data.Entity.Infrastructure.DbUpdateException || ex is SqlException || ex is System.Xml.XmlException)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Stores the short name in the company configuration and settings (their companyShortName and
        /// CompanyShortName elements, as the company's details are stored).
        /// </summary>
        public bool updateCompanyShortName(string inputCompShortName, ref string message)
        {
            try
            {
                setElements(db, RECTYPE_COMPANY_CONFIG, "CompanyConfig", new Dictionary<string, object> { { "companyShortName", inputCompShortName ?? "" } });
                setElements(db, RECTYPE_COMP_SETTINGS, "CompSettings", new Dictionary<string, object> { { "CompanyShortName", inputCompShortName ?? "" } });
                CompanyConfig.companyShortName = inputCompShortName;
                message = "";
                return true;
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is InvalidOperationException || ex is System.Data.Entity.Infrastructure.DbUpdateException)
            {
                message = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Copies rows of one company database into another: configuration (Config rows other than the
        /// company's details and flags; the settings and configuration keep the target company's own
        /// name, address, years and GUID) and/or masters (Master1, their addresses and support rows).
        /// Rows of the same key in the target are replaced.
        /// </summary>
        private static void copyRows(IMasterDbContext src, IMasterDbContext dst, bool copyConfig, bool copyMasters)
        {
            if (copyConfig)
            {
                var own = new short[] { RECTYPE_COMP_INFO, RECTYPE_COMP_FLAGS };
                foreach (ConfigEntity c in src.ConfigSet.AsNoTracking().Where(c => !own.Contains(c.RecType)).ToList())
                {
                    var old = dst.ConfigSet.FirstOrDefault(x => x.RecType == c.RecType && x.Code == c.Code);
                    if (old != null) dst.ConfigSet.Remove(old);
                    bool merge = c.RecType == RECTYPE_COMP_SETTINGS || c.RecType == RECTYPE_COMPANY_CONFIG;
                    dst.ConfigSet.Add(merge ? new ConfigEntity { RecType = c.RecType, Code = c.Code, Value = keepOwnElements(c.Value, old?.Value) } : c);
                }
            }
            if (copyMasters)
            {
                dst.Master1Set.RemoveRange(dst.Master1Set.ToList());
                dst.MasterAddressInfoSet.RemoveRange(dst.MasterAddressInfoSet.ToList());
                dst.MasterSupportSet.RemoveRange(dst.MasterSupportSet.ToList());
                dst.Master1Set.AddRange(src.Master1Set.AsNoTracking().ToList());
                dst.MasterAddressInfoSet.AddRange(src.MasterAddressInfoSet.AsNoTracking().ToList());
                dst.MasterSupportSet.AddRange(src.MasterSupportSet.AsNoTracking().ToList());
            }
            dst.SaveChanges();
        }

        public bool copyMastersConfigFromCompany(string companyName, bool copyConfig, bool copyMasters, ref string errorMessage)
        {
            try
            {
                CompanyYears src = findCompany(companyName);
                if (src == null)
                {
                    errorMessage = "Company " + companyName + " not found.";
                    return false;
                }
                withCompanyContext(src, isAccessProvider ? null : masterConnectionString("", ""), s => { copyRows(s, db, copyConfig, copyMasters); return true; });
                return true;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.Data.Entity.Infrastructure.DbUpdateException || ex is SqlException || ex is System.Data.Entity.Core.EntityException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Replaces the users of the open company (profiles and all their rights) with those of another.
        /// </summary>
        public bool copyUsersFromCompany(string companyName, ref string errorMessage)
        {
            try
            {
                CompanyYears src = findCompany(companyName);
                if (src == null)
                {
                    errorMessage = "Company " + companyName + " not found.";
                    return false;
                }
                withCompanyContext(src, isAccessProvider ? null : masterConnectionString("", ""), s => { copyUsers(s, db); return true; });
                return true;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.Data.Entity.Infrastructure.DbUpdateException || ex is SqlException || ex is System.Data.Entity.Core.EntityException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        internal static void copySet<T>(System.Data.Entity.DbSet<T> from, System.Data.Entity.DbSet<T> to) where T : class
        {
            to.RemoveRange(to.ToList());
            to.AddRange(from.AsNoTracking().ToList());
        }

        private static void copyUsers(IMasterDbContext src, IMasterDbContext dst)
        {
            copySet(src.UserProfileSet, dst.UserProfileSet);
            copySet(src.UserGeneralRightsSet, dst.UserGeneralRightsSet);
            copySet(src.UserBackDateRightsSet, dst.UserBackDateRightsSet);
            copySet(src.UserLoginScheduleSet, dst.UserLoginScheduleSet);
            copySet(src.UserMasterControlRightsSet, dst.UserMasterControlRightsSet);
            copySet(src.UserMenuPermissionsSet, dst.UserMenuPermissionsSet);
            copySet(src.UserMastVchPermissionsSet, dst.UserMastVchPermissionsSet);
            copySet(src.UserReportsNConfigRightsSet, dst.UserReportsNConfigRightsSet);
            dst.SaveChanges();
        }

        /// <summary>
        /// True when the company was created by this program (its flag that storeNewCompany sets), not by another edition.
        /// </summary>
        public bool isBusyMagicCompany(string databaseName)
        {
            CompanyYears c = findCompany(databaseName);
            return c != null && withCompanyContext(c, isAccessProvider ? null : masterConnectionString("", ""), ctx => getConfigValue(ctx, RECTYPE_COMP_FLAGS, FLAG_BUSYMAGIC)) == "1";
        }

        /// <summary>
        /// Renames the company in its details record of every year; with renameDatabase the year
        /// databases (SQL Server) or the company folder (Access) take the new name as code too.
        /// </summary>
        public void changeName(string oldName, string newName, bool renameDatabase, string dbPrefix = "")
        {
            CompanyYears c = findCompany((dbPrefix ?? "") + oldName) ?? findCompany(oldName);
            if (c == null) throw new InvalidOperationException("Company " + oldName + " not found.");
            string master = isAccessProvider ? null : masterConnectionString("", "");
            foreach (int y in c.Years)
                withCompanyContext(c, master, ctx =>
                {
                    CompanyDTO det = readCompanyDetails(ctx) ?? new CompanyDTO();
                    det.COMPNAME = newName;
                    setConfigValue(ctx, RECTYPE_COMP_INFO, 0, JsonConvert.SerializeObject(det));
                    return true;
                }, y);
            if (!renameDatabase) return;
            string newCode = (dbPrefix ?? "") + newName;
            if (c.Folder != null)
                Directory.Move(c.Folder, ContextFactory.GetAccessCompanyFolder(GlobalVars.dataPath, newCode));
            else
                foreach (int y in c.Years)
                    execMaster("ALTER DATABASE " + quoteName(ContextFactory.GetSqlDatabaseName(c.Code, y)) + " MODIFY NAME = " + quoteName(ContextFactory.GetSqlDatabaseName(newCode, y)));
        }

        /// <summary>
        /// Deletes the whole company (every year) and gives back where it was: the company folder on
        /// Access, the database names on SQL Server. intCompanyLocCode is not used by this store.
        /// </summary>
        public bool deleteCompany(string databaseName, int intCompanyLocCode, out string strCompDBFinYrPath)
        {
            strCompDBFinYrPath = "";
            CompanyYears c = findCompany(databaseName);
            if (c == null) return false;
            if (string.Equals(c.Code, ContextFactory.compCode, StringComparison.OrdinalIgnoreCase))
                closeCompany();
            if (c.Folder != null)
            {
                strCompDBFinYrPath = c.Folder;
                Directory.Delete(c.Folder, true);
                return true;
            }
            var names = c.Years.Select(y => ContextFactory.GetSqlDatabaseName(c.Code, y)).ToList();
            strCompDBFinYrPath = string.Join(";", names);
            foreach (string name in names)
            {
                execMaster("ALTER DATABASE " + quoteName(name) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
                execMaster("DROP DATABASE " + quoteName(name));
            }
            return true;
        }

        public bool deleteCompanyYear(string databaseName, int fyStartYear, out string errorMsg)
        {
            errorMsg = "";
            CompanyYears c = findCompany(databaseName);
            if (c == null)
            {
                errorMsg = "Company '" + databaseName + "' not found.";
                return false;
            }
            if (!c.Years.Contains(fyStartYear))
            {
                errorMsg = "Financial year " + fyStartYear + " not found for the company.";
                return false;
            }
            if (c.Years.Count == 1)
            {
                errorMsg = "It is the only financial year of the company; delete the company instead.";
                return false;
            }
            if (string.Equals(c.Code, ContextFactory.compCode, StringComparison.OrdinalIgnoreCase) && ContextFactory.fy == fyStartYear)
                closeCompany();
            if (c.Folder != null)
            {
                System.IO.File.Delete(Path.Combine(c.Folder, string.Format(ContextFactory.AccessYearFileFormat, fyStartYear)));
                return true;
            }
            string name = ContextFactory.GetSqlDatabaseName(c.Code, fyStartYear);
            execMaster("ALTER DATABASE " + quoteName(name) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
            execMaster("DROP DATABASE " + quoteName(name));
            return true;
        }

        /// <summary>
        /// True when another program uses one of the company's databases: sessions of other processes
        /// on SQL Server; on Access, another computer listed in a Jet lock file (.ldb) beside a year file
        /// (each 64-byte entry starts with the computer name).
        /// </summary>
        public bool isCompanyDatabaseInUse(string databaseName)
        {
            CompanyYears c = findCompany(databaseName);
            if (c == null) return false;
            if (c.Folder != null)
            {
                foreach (string ldb in Directory.GetFiles(c.Folder, "*.ldb"))
                {
                    byte[] bytes;
                    try { bytes = System.IO.File.ReadAllBytes(ldb); }
                    catch (IOException) { return true; }
                    for (int i = 0; i + 32 <= bytes.Length; i += 64)
                    {
                        string machine = System.Text.Encoding.ASCII.GetString(bytes, i, 32).Split('\0')[0].Trim();
                        if (machine.Length > 0 && !string.Equals(machine, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
                return false;
            }
            foreach (int y in c.Years)
            {
                using (var conn = new SqlConnection(masterConnectionString("", "")))
                using (var cmd = new SqlCommand("SELECT COUNT(*) FROM sys.dm_exec_sessions WHERE database_id = DB_ID(@p0) AND NOT (host_process_id = @p1 AND host_name = HOST_NAME())", conn))
                {
                    cmd.Parameters.AddWithValue("@p0", ContextFactory.GetSqlDatabaseName(c.Code, y));
                    cmd.Parameters.AddWithValue("@p1", System.Diagnostics.Process.GetCurrentProcess().Id);
                    conn.Open();
                    if (Convert.ToInt32(cmd.ExecuteScalar()) > 0) return true;
                }
            }
            return false;
        }

        public void restoreMultiUserMode(string databaseName)
        {
            if (isAccessProvider) return;
            foreach (string name in companyDatabaseNames(databaseName))
                execMaster("ALTER DATABASE " + quoteName(name) + " SET MULTI_USER");
        }

        #endregion

        #region BDEP configuration, company configuration and settings, flags

        public void updateBDEPConfigInDB(BDEPConfigDTO bdepDTO)
            => setConfigValue(db, RECTYPE_BDEP_CONFIG, 0, JsonConvert.SerializeObject(bdepDTO, bdepSerializer));

        public void clearBDEPConfigInDB() => removeConfigValue(db, RECTYPE_BDEP_CONFIG, 0);

        /// <summary>
        /// Changes only the locking password of the stored BDEP configuration.
        /// </summary>
        public void updateBDEPPasswordInDB(string password)
        {
            string json = getConfigValue(db, RECTYPE_BDEP_CONFIG, 0);
            BDEPConfigDTO dto = string.IsNullOrEmpty(json) ? new BDEPConfigDTO() : JsonConvert.DeserializeObject<BDEPConfigDTO>(json, bdepSerializer);
            typeof(BDEPConfigDTO).GetField("_lockingPassword", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dto, password);
            updateBDEPConfigInDB(dto);
        }

        /// <summary>
        /// BDEPConfigDTO keeps its values in private fields: they are what is stored.
        /// </summary>
        private static readonly JsonSerializerSettings bdepSerializer = new JsonSerializerSettings
        {
            ContractResolver = new FieldsContractResolver()
        };

        private sealed class FieldsContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
                => objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Cast<MemberInfo>().ToList();

            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true;
                p.Writable = true;
                return p;
            }
        }

        /// <summary>
        /// The company configuration as stored (XML), "" when none is stored yet.
        /// </summary>
        public string getCompanyConfig() => getConfigValue(db, RECTYPE_COMPANY_CONFIG, 0) ?? "";

        /// <summary>
        /// The company settings as stored (the XML CompSettings.loadConfiguration reads), "" when none.
        /// </summary>
        public string loadCompSettings() => getConfigValue(db, RECTYPE_COMP_SETTINGS, 0) ?? "";

        public bool saveCompSettings(string compSettings, ref string result)
        {
            try
            {
                XElement.Parse(compSettings);
                setConfigValue(db, RECTYPE_COMP_SETTINGS, 0, compSettings);
                result = "";
                return true;
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is ArgumentNullException || ex is InvalidOperationException || ex is System.Data.Entity.Infrastructure.DbUpdateException)
            {
                result = ex.Message;
                return false;
            }
        }

        public string loadVchAuditConfig() => getConfigValue(db, RECTYPE_VCH_AUDIT_CONFIG, 0) ?? "";

        public bool saveVchAuditConfig(string json, ref string result)
        {
            try
            {
                setConfigValue(db, RECTYPE_VCH_AUDIT_CONFIG, 0, json ?? "");
                result = "";
                return true;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.Data.Entity.Infrastructure.DbUpdateException)
            {
                result = ex.Message;
                return false;
            }
        }

        public bool getPOSBillingFlag() => getFlag(FLAG_POS_BILLING);

        public bool setPOSBillingFlag(bool isPosBilling, ref string message) => trySetFlag(FLAG_POS_BILLING, isPosBilling, ref message);

        public bool getShowSPFromPPAtVchSaving() => getFlag(FLAG_SHOW_SP_FROM_PP);

        public bool setShowSPFromPPAtVchSaving(bool show, ref string message) => trySetFlag(FLAG_SHOW_SP_FROM_PP, show, ref message);

        private static bool trySetFlag(int code, bool value, ref string message)
        {
            try
            {
                setFlag(code, value);
                message = "";
                return true;
            }
            catch (Exception ex) when (ex is InvalidOperationException || ex is System.Data.Entity.Infrastructure.DbUpdateException)
            {
                message = ex.Message;
                return false;
            }
        }

        public void updateDoNotMaintainStkBalDefaultValue(bool doNotMaintainStkBalDefaultValue)
            => setFlag(FLAG_DO_NOT_MAINTAIN_STK_BAL, doNotMaintainStkBalDefaultValue);

        public void updateLastLogin(DateTime lastLogin)
            => setConfigValue(db, RECTYPE_COMP_FLAGS, FLAG_LAST_LOGIN, lastLogin.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));

        /// <summary>
        /// Stores the current values of the company settings (the public static fields of CompSettings)
        /// as the company's options.
        /// </summary>
        public void updateCompOptions4Config()
        {
            var options = new Dictionary<string, object>();
            foreach (FieldInfo f in typeof(CompSettings).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (!f.IsLiteral && !f.IsInitOnly) options[f.Name] = f.GetValue(null);
            setConfigValue(db, RECTYPE_COMP_OPTIONS, 0, JsonConvert.SerializeObject(options));
        }

        public Dictionary<string, object> getCompOptions4Config()
        {
            string json = getConfigValue(db, RECTYPE_COMP_OPTIONS, 0);
            return string.IsNullOrEmpty(json) ? new Dictionary<string, object>() : JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        }

        #endregion

        #region Open company: lifecycle, contexts, probes

        /// <summary>
        /// Closes the open company: its contexts and engine objects are released and no company is set.
        /// </summary>
        public void closeCompany()
        {
            lock (lockObj)
            {
                ContextFactory.SetThreadDbContext(null);
                ContextFactory.DisposeContexts();
                BusyObj.releaseAll();
                ContextFactory.Configure(ContextFactory.isSqlDb, null, 0, ContextFactory.accessDbPath);
                BusyObj.compCode = null;
                BusyObj.fy = 0;
                fCompCode = null;
            }
        }

        public void disposeDbContext() => ContextFactory.DisposeContexts();

        /// <summary>
        /// Points the open company at another year and registers the repositories on that year's context.
        /// </summary>
        public void refreshDbContextForFY(int fyStartYear)
        {
            InfrastructureInitializer.Initialize(false, ContextFactory.isSqlDb, ContextFactory.compCode, fyStartYear, ContextFactory.accessDbPath, false);
        }

        /// <summary>
        /// Gives the calling thread its own context on the open company, so a background thread does
        /// not share the UI thread's one; clearThreadLocalContext disposes it.
        /// </summary>
        public void setupThreadLocalContext()
        {
            ContextFactory.SetThreadDbContext(ContextFactory.CreateContext(ContextFactory.compCode, ContextFactory.fy));
        }

        public void clearThreadLocalContext()
        {
            IMasterDbContext own = ContextFactory.ThreadDbContext;
            ContextFactory.SetThreadDbContext(null);
            own?.Dispose();
        }

        /// <summary>
        /// Opens the company's engine objects; the engine's load error comes back in errorMessage.
        /// </summary>
        public bool setupBusy(out string errorMessage)
        {
            errorMessage = "";
            try
            {
                string err = "";
                BusyObj.comp.load(ref err);
                errorMessage = err ?? "";
                return string.IsNullOrEmpty(errorMessage);
            }
            catch (Exception ex) when (ex is System.Runtime.InteropServices.COMException || ex is Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Makes the tables that later versions added (users, GST, report options, dashboard, barcode formats).
        /// </summary>
        public bool buildNewTables(out string NewTableBuildStatus)
        {
            var steps = new List<KeyValuePair<string, Action>>
            {
                new KeyValuePair<string, Action>("user tables", db.ensureUserTablesExist),
                new KeyValuePair<string, Action>("GST tables", db.ensureGSTTablesExist),
                new KeyValuePair<string, Action>("report option table", db.ensureRepOptValuesTableExists),
                new KeyValuePair<string, Action>("dashboard table", db.ensureDashboardTableExists),
                new KeyValuePair<string, Action>("barcode print format table", db.ensureBarcodePrintFormatTableExists)
            };
            var failed = new List<string>();
            foreach (var step in steps)
            {
                try { step.Value(); }
                catch (Exception ex) when (ex is DataException || ex is System.Data.Common.DbException || ex is InvalidOperationException)
                {
                    failed.Add(step.Key + ": " + ex.Message);
                }
            }
            NewTableBuildStatus = failed.Count == 0 ? "New tables built." : string.Join(Environment.NewLine, failed);
            return failed.Count == 0;
        }

        /// <summary>
        /// Another session in the open company's databases (userExistsInCompany is called with the
        /// company code, as 004 does).
        /// </summary>
        public bool userExistsInCompany(string authLogin)
        {
            string code = string.IsNullOrEmpty(authLogin) ? ContextFactory.compCode : authLogin;
            return isCompanyDatabaseInUse(code);
        }

        /// <summary>
        /// Carries the open company's year database from the old start year to the new one, the old year staying: a new
        /// year without a database gets a copy of the old year's (on SQL Server its backup restored under the new year's
        /// name, in the server's backup folder; on Access a copy of the year file), which startNewYear makes a new year;
        /// the company is then opened in the new year.
        /// </summary>
        public bool runPostChangeFYMigration(int oldFYStartYear, int newFYStartYear, out string errorMessage)
        {
            errorMessage = "";
            if (oldFYStartYear == newFYStartYear) return true;
            string code = ContextFactory.compCode;
            try
            {
                bool newYear = !ContextFactory.FinancialYearAvailable(newFYStartYear);
                if (newYear)
                {
                    ContextFactory.SetThreadDbContext(null);
                    ContextFactory.DisposeContexts();
                    if (ContextFactory.isSqlDb)
                    {
                        string bak = ContextFactory.GetSqlDatabaseName(code, newFYStartYear) + ".bak";
                        execMaster("BACKUP DATABASE " + quoteName(ContextFactory.GetSqlDatabaseName(code, oldFYStartYear)) + " TO DISK = @p0 WITH COPY_ONLY, INIT", bak);
                        new Common.CommonRepository().restoreSqlBackup(bak, code, newFYStartYear);
                    }
                    else
                        File.Copy(ContextFactory.GetAccessFilePath(code, oldFYStartYear), ContextFactory.GetAccessFilePath(code, newFYStartYear));
                }
                refreshDbContextForFY(newFYStartYear);
                if (newYear) startNewYear(db, newFYStartYear);
                return true;
            }
            catch (Exception ex) when (ex is SqlException || ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException || ex is DataException)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// A copied year database becomes the new year: its settings and configuration name the new year (start on the
        /// company's year-beginning day and month) and the old year's vouchers go, each with what InvoiceRepository.delete
        /// removes with it (lines, references, serial numbers, parameter rows, other info, kept details, billing and TDS
        /// details); the masters stay. Carrying balances is the engine's ChangeFY.
        /// </summary>
        private static void startNewYear(IMasterDbContext ctx, int year)
        {
            DateTime start = fyBeginning(year, getConfigValue(ctx, RECTYPE_COMPANY_CONFIG, 0));
            setElements(ctx, RECTYPE_COMP_SETTINGS, "CompSettings", new Dictionary<string, object> { { "CurFY", start } });
            setElements(ctx, RECTYPE_COMPANY_CONFIG, "CompanyConfig", new Dictionary<string, object>
            {
                { "curFY", ddMMyyyy(start) }, { "curFYEndDate", start.AddYears(1).AddDays(-1) }
            });
            var kept = new[] { GSTRepository.RECTYPE_VCH_OTHER_INFO, GSTRepository.RECTYPE_VCH_OTHER_INFO_SIGNED, GSTRepository.RECTYPE_GST_JV,
                InvoiceRepository.RECTYPE_VCH_GST_SUM, MasterServiceRepository.RECTYPE_APPROVAL_VOUCHER, GSTRepository.RECTYPE_VCH_ITC_TAG };
            ctx.Tran2Set.RemoveRange(ctx.Tran2Set.Where(t => ctx.Tran1Set.Any(h => h.VchCode == t.VchCode)));
            ctx.Tran3Set.RemoveRange(ctx.Tran3Set.Where(t => ctx.Tran1Set.Any(h => h.VchCode == t.VchCode)));
            ctx.ItemSerialNoSet.RemoveRange(ctx.ItemSerialNoSet.Where(r => ctx.Tran1Set.Any(h => h.VchCode == r.VoucherCode)));
            ctx.ItemParamDetSet.RemoveRange(ctx.ItemParamDetSet.Where(r => ctx.Tran1Set.Any(h => h.VchCode == r.VoucherCode)));
            ctx.VchOtherInfoSet.RemoveRange(ctx.VchOtherInfoSet.Where(v => ctx.Tran1Set.Any(h => h.VchCode == v.IntValue1)));
            ctx.ConfigSet.RemoveRange(ctx.ConfigSet.Where(c => kept.Contains(c.RecType) && ctx.Tran1Set.Any(h => h.VchCode == c.Code)));
            ctx.BillingDetSet.RemoveRange(ctx.BillingDetSet.Where(b => ctx.Tran1Set.Any(h => h.VchCode == b.VchCode)));
            ctx.TDSSet.RemoveRange(ctx.TDSSet.Where(t => ctx.Tran1Set.Any(h => h.VchCode == t.VoucherNo)));
            ctx.Tran1Set.RemoveRange(ctx.Tran1Set.ToList());
            ctx.SaveChanges();
        }

        /// <summary>
        /// Empties the check list of the open company.
        /// </summary>
        public bool purgeCheckList()
        {
            db.ChecklistSet.RemoveRange(db.ChecklistSet.ToList());
            db.SaveChanges();
            return true;
        }

        /// <summary>
        /// True when the user log holds an entry with the changed details (a detailed audit entry).
        /// </summary>
        public bool ifAuditTrailDetailedEntryExists()
            => db.BusyUserLogSet.Any(l => l.changedprop != null && l.changedprop != "");

        /// <summary>
        /// The company's first financial-year beginning: its earliest year, starting on the day and month
        /// of the configuration's fyBeginningFrom (1 April when none is stored).
        /// </summary>
        public DateTime getCompBegFYFromDatabase(string databaseName, int intCompCode, string serverName, string appPath, int intCompanyLocCode = 0, string strSQLAuthUserID = "", string strSQLAuthPassword = "", string strSQLAuthServerName = "", string strSQLAuthPort = "")
        {
            string server = string.IsNullOrEmpty(strSQLAuthServerName) ? serverName : strSQLAuthServerName;
            if (!string.IsNullOrEmpty(server) && !string.IsNullOrEmpty(strSQLAuthPort)) server += "," + strSQLAuthPort;
            string master = isAccessProvider ? null : ContextFactory.GetSqlMasterConnectionString(server, strSQLAuthUserID, strSQLAuthPassword);
            CompanyYears c = scanCompanies(isAccessProvider, GlobalVars.dataPath, master, true)
                .FirstOrDefault(x => string.Equals(x.Code, databaseName, StringComparison.OrdinalIgnoreCase));
            if (c == null) return DateTime.MinValue;
            int first = c.Years.First();
            string xml = "";
            try { xml = withCompanyContext(c, master, ctx => getConfigValue(ctx, RECTYPE_COMPANY_CONFIG, 0), first); }
            catch (Exception ex) when (!(ex is OutOfMemoryException)) { }
            return fyBeginning(first, xml);
        }

        private static DateTime fyBeginning(int year, string companyConfigXml)
        {
            string from = null;
            if (!string.IsNullOrWhiteSpace(companyConfigXml))
                from = XElement.Parse(companyConfigXml).Element("fyBeginningFrom")?.Value;
            if (DateTime.TryParseExact(from, new[] { "dd-MM-yyyy", "yyyy-MM-dd" }, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime d))
                return new DateTime(year, d.Month, d.Day);
            return new DateTime(year, 4, 1);
        }

        /// <summary>
        /// The creation date in the year's details record must match the one of the company's first
        /// year (a year database taken from another company fails). A company without details passes.
        /// </summary>
        public bool validateCompanyCreationDate(string databaseName, int intCompCode)
        {
            CompanyYears c = findCompany(databaseName);
            if (c == null || !c.Years.Contains(intCompCode)) return false;
            string master = isAccessProvider ? null : masterConnectionString("", "");
            CompanyDTO year = withCompanyContext(c, master, readCompanyDetails, intCompCode);
            CompanyDTO first = withCompanyContext(c, master, readCompanyDetails, c.Years.First());
            if (year == null || first == null) return true;
            return year.INSERTDATE.Date == first.INSERTDATE.Date;
        }

        public void pingCompanyDatabaseOsLayer()
        {
            var conn = db.Database.Connection;
            bool wasClosed = conn.State != ConnectionState.Open;
            if (wasClosed) conn.Open();
            try
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT 1";
                    cmd.ExecuteScalar();
                }
            }
            finally
            {
                if (wasClosed) conn.Close();
            }
        }

        /// <summary>
        /// Checks that a company is set, that its database answers, that its year's records read, and
        /// that the engine's company object can be had.
        /// </summary>
        public KeepAliveProbeOutcome probeEfAndComLayers()
        {
            var o = new KeepAliveProbeOutcome { PrecheckStatus = "", CompProbeStatus = "", FyProbeStatus = "", ComProbeStatus = "" };
            if (string.IsNullOrEmpty(ContextFactory.compCode))
            {
                o.PrecheckStatus = "No company open";
                o.AnyFailure = true;
                return o;
            }
            o.PrecheckStatus = "OK";
            o.CompProbeStatus = probe(() => pingCompanyDatabaseOsLayer(), ref o.AnyFailure);
            o.FyProbeStatus = probe(() => db.ConfigSet.Any(), ref o.AnyFailure);
            o.ComProbeStatus = probe(() => { if (BusyObj.comp == null) throw new InvalidOperationException("Engine company object missing"); }, ref o.AnyFailure);
            return o;
        }

        private static string probe(Action check, ref bool anyFailure)
        {
            try
            {
                check();
                return "OK";
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                anyFailure = true;
                return "FAILED: " + ex.Message;
            }
        }

        private static string probe(Func<bool> check, ref bool anyFailure) => probe(() => { check(); }, ref anyFailure);

        /// <summary>
        /// Drops the contexts and engine objects of the open company and builds them again, registering
        /// the repositories on the new context.
        /// </summary>
        public RecreateContextsOutcome recreateContextsAndCom()
        {
            var log = new System.Text.StringBuilder();
            try
            {
                ContextFactory.DisposeContexts();
                log.AppendLine("Contexts disposed.");
                BusyObj.releaseAll();
                log.AppendLine("Engine objects released.");
                InfrastructureInitializer.RegisterRepositories(ContextFactory.GetDbContext());
                log.AppendLine("Repositories registered on a new context.");
                pingCompanyDatabaseOsLayer();
                log.AppendLine("Company database answers.");
                return new RecreateContextsOutcome { Ok = true, Log = log.ToString() };
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                log.AppendLine("FAILED: " + ex.Message);
                return new RecreateContextsOutcome { Ok = false, Log = log.ToString() };
            }
        }

        #endregion

        #region Cache

        // The company cache is kept in CacheStore: cachekey = key, cachevalue = value,
        // cachemasterid = value type, cacheuserid = flag, licenceid = transaction date (yyyymmdd),
        // createuser = financial year from, createdon = when written.

        public string getCacheValue(string cacheKey)
            => db.CacheStoreSet.Where(c => c.cachekey == cacheKey).Select(c => c.cachevalue).FirstOrDefault();

        public void upsertCache(string cacheKey, string cacheValueStr, string cacheValueType, int cacheFlag, int? cacheTranDate, string fYearFrom)
        {
            var row = db.CacheStoreSet.FirstOrDefault(c => c.cachekey == cacheKey);
            if (row == null) db.CacheStoreSet.Add(row = new CacheStoreEntity { cachekey = cacheKey });
            row.cachevalue = cacheValueStr;
            row.cachemasterid = cacheValueType;
            row.cacheuserid = cacheFlag;
            row.licenceid = cacheTranDate;
            row.createuser = fYearFrom;
            row.createdon = DateTime.Now;
            db.SaveChanges();
        }

        public void deleteCache(string cacheKey)
        {
            db.CacheStoreSet.RemoveRange(db.CacheStoreSet.Where(c => c.cachekey == cacheKey).ToList());
            db.SaveChanges();
        }

        public void clearAllCache()
        {
            db.CacheStoreSet.RemoveRange(db.CacheStoreSet.ToList());
            db.SaveChanges();
        }

        public void clearCacheByType(string cacheValueType)
        {
            db.CacheStoreSet.RemoveRange(db.CacheStoreSet.Where(c => c.cachemasterid == cacheValueType).ToList());
            db.SaveChanges();
        }

        public DateTime? getOldestCacheDate(string compCode, int finYear)
        {
            string company = "|" + compCode + "|";
            return db.CacheStoreSet.Where(c => c.cacheuserid == finYear && c.cachekey.Contains(company))
                .Select(c => (DateTime?)c.createdon).Min();
        }

        #endregion

        #region Users allowed to back up, restore over, delete

        private static (List<UserProfileEntity>, Dictionary<int, bool>) usersWith(string companyName, Func<UserProfileEntity, UserGeneralRightsEntity, bool> allowed)
        {
            CompanyYears c = findCompany(companyName);
            if (c == null) return (new List<UserProfileEntity>(), new Dictionary<int, bool>());
            return withCompanyContext(c, isAccessProvider ? null : masterConnectionString("", ""), ctx =>
            {
                var users = ctx.UserProfileSet.AsNoTracking().ToList();
                var rights = ctx.UserGeneralRightsSet.AsNoTracking().ToList();
                var flags = new Dictionary<int, bool>();
                foreach (UserProfileEntity u in users)
                    flags[u.userId] = allowed(u, rights.FirstOrDefault(r => r.UserId == u.userId));
                return (users.Where(u => flags[u.userId]).ToList(), flags);
            });
        }

        /// <summary>
        /// Users who may take a backup (super users, or users with the backup right); the flag per user
        /// tells whether they may also overwrite data (which restoring a cloud backup does).
        /// </summary>
        public (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isRestoreCloudBackupFlags) getUsersForBackupAuth(string companyName)
        {
            var (users, overwrite) = usersWith(companyName, (u, r) => u.isSuperUser || r?.allowOverwriteOfDataDuringBackup == true);
            var (allowed, _) = usersWith(companyName, (u, r) => u.isSuperUser || r?.allowDataBackup == true);
            return (allowed, allowed.ToDictionary(u => u.userId, u => overwrite.TryGetValue(u.userId, out bool f) && f));
        }

        private static UserGeneralRightsEntity rightsOf(string companyName, int userId)
        {
            CompanyYears c = findCompany(companyName);
            return c == null ? null : withCompanyContext(c, isAccessProvider ? null : masterConnectionString("", ""),
                ctx => ctx.UserGeneralRightsSet.AsNoTracking().FirstOrDefault(r => r.UserId == userId));
        }

        public (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isOverwriteFlags) getUsersForRestoreOverwriteAuth(string companyName)
            => usersWith(companyName, (u, r) => u.isSuperUser || r?.allowOverwriteOfDataDuringBackup == true);

        public (List<UserProfileEntity> authorizedUsers, Dictionary<int, bool> isAuthorizedFlags) getSuperUserForDeleteAuth(string companyName)
            => usersWith(companyName, (u, r) => u.isSuperUser);

        #endregion

        #region Hard-disk binding

        private static string thisMachineHddNo() => new Heimdall.Licensing.MachineIdentifierService().GetHDSerialNoNew();

        /// <summary>
        /// The company is bound to a hard disk when its configuration says so (enableHDDBinding) and a
        /// user's rights name the disk; every user bound to a disk must be on this machine's disk.
        /// </summary>
        public bool checkHDDBinding(string companyName, out string errorMsg)
        {
            errorMsg = "";
            CompanyYears c = findCompany(companyName);
            if (c == null) return true;
            string hdd = thisMachineHddNo();
            var bound = withCompanyContext(c, isAccessProvider ? null : masterConnectionString("", ""),
                ctx => ctx.UserGeneralRightsSet.AsNoTracking().Where(r => r.bindHdd).ToList());
            foreach (UserGeneralRightsEntity r in bound)
            {
                if (!string.Equals((r.hddNo ?? "").Trim(), hdd, StringComparison.OrdinalIgnoreCase))
                {
                    errorMsg = string.IsNullOrEmpty(r.hddErrorMessage) ? "This company is bound to another hard disk." : r.hddErrorMessage;
                    return false;
                }
            }
            return true;
        }

        public bool checkHDDBindingForUser(string companyName, string userCode, out string errorMsg)
        {
            errorMsg = "";
            CompanyYears c = findCompany(companyName);
            if (c == null || !int.TryParse(userCode, out int userId)) return true;
            UserGeneralRightsEntity r = rightsOf(companyName, userId);
            if (r == null || !r.bindHdd) return true;
            if (string.Equals((r.hddNo ?? "").Trim(), thisMachineHddNo(), StringComparison.OrdinalIgnoreCase)) return true;
            errorMsg = string.IsNullOrEmpty(r.hddErrorMessage) ? "This user is bound to another hard disk." : r.hddErrorMessage;
            return false;
        }

        /// <summary>
        /// A cloud company is never bound to a disk; a local one passes when its users' bindings hold.
        /// </summary>
        public bool checkHDDBindingForCompany(bool isCloud, string companyName)
        {
            if (isCloud) return true;
            return checkHDDBinding(companyName, out _);
        }

        #endregion
    }
}
