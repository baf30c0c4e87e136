using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using Controller.Authorization.AuthServices;
using Controller.Constants;
using Controller.Interfaces;
using Infrastructure.Database.DatabaseContext;

namespace Infrastructure.Repositories.EF
{
    /// <summary>
    /// The data conversion page (frmAccess2Sql): a company of an Access data path (a folder per company, a file per
    /// year) or of another SQL Server is brought into the local SQL Server (the server of the SQL settings): for each
    /// of its years a database is made from the company model and every table of the model is copied into it. The
    /// company keeps its code unless the local server has a company of that code; then it takes the next free one.
    /// A source company with users is converted only for one of its users with his password. After a conversion the
    /// program's data settings name SQL Server.
    /// </summary>
    public class DataConversionService : IDataConversionService
    {
        private static readonly object destinationLock = new object();
        private static bool destinationInUse;

        public Action<int, int, string> ConversionProgress { get; set; }

        /// <summary>
        /// Makes the local SQL Server database of a company and year from the company model and opens it; null when that
        /// database is there already (the tests hand in their in-memory store here).
        /// </summary>
        public static Func<string, int, IMasterDbContext> createSqlDatabase = (code, year) =>
        {
            var sql = new SqlServerDbContext(ContextFactory.GetSqlConnectionString(code, year));
            if (sql.Database.Exists())
            {
                sql.Dispose();
                return null;
            }
            sql.Database.Create();
            return sql;
        };

        private static string sqlMaster(string serverName, string loginId, string password, bool isSqlAuth)
            => ContextFactory.GetSqlMasterConnectionString(serverName, isSqlAuth ? loginId : "", password);

        private static SourceCompanyInfo sourceInfo(CompanyRepository.CompanyYears c, string master)
            => new SourceCompanyInfo { CompanyName = CompanyRepository.toCompanyInfo(c, master).Name, DatabaseName = c.Code };

        /// <summary>The company of the list named companyName (or of that code).</summary>
        private static CompanyRepository.CompanyYears find(List<CompanyRepository.CompanyYears> companies, string master, string companyName)
            => companies.FirstOrDefault(c => string.Equals(c.Code, companyName, StringComparison.OrdinalIgnoreCase))
               ?? companies.FirstOrDefault(c => string.Equals(sourceInfo(c, master).CompanyName, companyName, StringComparison.OrdinalIgnoreCase));

        private static List<CompanyRepository.CompanyYears> accessCompanies(string dataPath) => CompanyRepository.scanCompanies(true, dataPath, null, false);

        public List<SourceCompanyInfo> GetSourceAccessCompanies(string mdfFilePath, ref string strErrMsg)
        {
            try
            {
                return accessCompanies(mdfFilePath).Select(c => sourceInfo(c, null)).ToList();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                strErrMsg = ex.Message;
                return new List<SourceCompanyInfo>();
            }
        }

        public List<SourceCompanyInfo> GetSourceSqlCompanies(string serverName, string loginId, string password, bool isSqlAuth, ref string strErrMsg)
        {
            string master = sqlMaster(serverName, loginId, password, isSqlAuth);
            try
            {
                return CompanyRepository.scanCompanies(false, null, master, false).Select(c => sourceInfo(c, master)).ToList();
            }
            catch (Exception ex) when (ex is SqlException || ex is InvalidOperationException || ex is ArgumentException)
            {
                strErrMsg = ex.Message;
                return new List<SourceCompanyInfo>();
            }
        }

        /// <summary>Whether the company (its latest year) has users, so that one of them must sign in for it.</summary>
        private static bool hasUsers(CompanyRepository.CompanyYears c, string master)
            => CompanyRepository.withCompanyContext(c, master, ctx => ctx.UserProfileSet.Any());

        /// <summary>Whether one of the company's users must sign in for it; the data path's files have no database password.</summary>
        public bool IsSourceAccessLoginRequired(string mdfFilePath, string companyName, ref string strErrMsg, ref string strDBPass)
        {
            var c = find(accessCompanies(mdfFilePath), null, companyName);
            if (c == null)
            {
                strErrMsg = "Company '" + companyName + "' not found.";
                return false;
            }
            return hasUsers(c, null);
        }

        /// <summary>Whether the source server needs a SQL Server login: it cannot be opened with Windows authentication.</summary>
        public bool IsSourceLoginRequired(string serverName, string loginId, string authFlag, string version, bool isSqlAuth, ref string strErrMsg, ref string version1)
        {
            try
            {
                using (var conn = new SqlConnection(sqlMaster(serverName, "", "", false))) conn.Open();
                return false;
            }
            catch (SqlException ex)
            {
                strErrMsg = ex.Message;
                return true;
            }
        }

        /// <summary>
        /// The company is found and, when it has users, the user signs in with his password (as at login); false with the
        /// reason in err.
        /// </summary>
        private static bool readyForImport(CompanyRepository.CompanyYears c, string master, string companyName, bool isPasswordRequired, string user, string password, ref string err)
        {
            if (c == null)
            {
                err = "Company '" + companyName + "' not found.";
                return false;
            }
            if (!isPasswordRequired || !hasUsers(c, master)) return true;
            string msg = "";
            bool ok = CompanyRepository.withCompanyContext(c, master, ctx => new LoginService(new UserRepository(ctx)).authenticate(user, password, out msg, true));
            err = msg;
            return ok;
        }

        /// <summary>The company (its code or name) is found in the data path and its user (sqlAuthLogin) signs in with his password.</summary>
        public bool CheckReadyForImportFromAccess(string mdfFilePath, string companyName, bool isPasswordRequired, string sqlAuthLogin, string sqlAuthPass, ref string strErrMsg)
            => readyForImport(find(accessCompanies(mdfFilePath), null, companyName), null, companyName, isPasswordRequired, sqlAuthLogin, sqlAuthPass, ref strErrMsg);

        /// <summary>The company (its code or name) is found on the source server.</summary>
        public bool CheckReadyForImport(string serverName, string loginId, string password, string databaseName, bool isSqlAuth, string targetServerName, string targetDbName, bool isOnlyInconsistencyCheckForOldCompany, ref string strErrMsg)
        {
            string master = sqlMaster(serverName, loginId, password, isSqlAuth);
            return readyForImport(find(CompanyRepository.scanCompanies(false, null, master, false), master, databaseName), master, databaseName, false, "", "", ref strErrMsg);
        }

        public bool ConvertCompanyFromAccess(string mdfFilePath, string companyName, ref string strErrMsg)
            => convert(find(accessCompanies(mdfFilePath), null, companyName), null, companyName, ref strErrMsg);

        public bool ConvertCompany(string serverName, string loginId, string password, string databaseName, bool isOnlyInconsistencyCheckForOldCompany, ref string strErrMsg)
        {
            string master = sqlMaster(serverName, loginId, password, !string.IsNullOrEmpty(loginId));
            return convert(find(CompanyRepository.scanCompanies(false, null, master, false), master, databaseName), master, databaseName, ref strErrMsg);
        }

        /// <summary>
        /// Copies every year of the source company into a company of the local SQL Server; on success err tells the
        /// company's code there.
        /// </summary>
        private bool convert(CompanyRepository.CompanyYears source, string sourceMaster, string companyName, ref string err)
        {
            if (source == null)
            {
                err = "Company '" + companyName + "' not found.";
                return false;
            }
            try
            {
                string code = source.Code;
                IMasterDbContext first;
                while ((first = createSqlDatabase(code, source.Years[0])) == null)
                    code = (int.Parse(code) + 1).ToString("0000");
                var tables = MasterDbContext.ModelTables();
                int done = 0, total = tables.Count * source.Years.Count;
                foreach (int year in source.Years)
                {
                    IMasterDbContext target = year == source.Years[0] ? first : createSqlDatabase(code, year);
                    if (target == null) throw new InvalidOperationException("The database of company " + code + " for " + year + " is there already.");
                    using (target)
                        CompanyRepository.withCompanyContext(source, sourceMaster, from =>
                        {
                            foreach (PropertyInfo set in typeof(IMasterDbContext).GetProperties().Where(p => p.PropertyType.IsGenericType
                                         && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
                            {
                                Type entity = set.PropertyType.GetGenericArguments()[0];
                                if (MasterDbContext.KeyOf(entity).Count == 0) continue;
                                copyRows.MakeGenericMethod(entity).Invoke(null, new[] { set.GetValue(from), set.GetValue(target) });
                                ConversionProgress?.Invoke(++done, total, MasterDbContext.TableNameOf(entity));
                            }
                            return target.SaveChanges();
                        }, year);
                }
                // The program's data settings now name SQL Server (as Data Management saves them), so the converted
                // company opens from there.
                Controller.Helpers.CommonFnc.writeModelToRegistry("ec");
                GlobalVars.provider = Provider.sqlserver;
                GlobalVars.productModel = "EC";
                err = "Company converted with code " + code + ".";
                return true;
            }
            catch (Exception ex) when (ex is SqlException || ex is IOException || ex is InvalidOperationException || ex is FormatException
                                       || ex is TargetInvocationException || ex is System.Data.DataException
                                       || ex is UnauthorizedAccessException || ex is System.Security.SecurityException)
            {
                err = (ex as TargetInvocationException)?.InnerException?.Message ?? ex.Message;
                return false;
            }
        }

        private static readonly MethodInfo copyRows = typeof(CompanyRepository).GetMethod(nameof(CompanyRepository.copySet), BindingFlags.NonPublic | BindingFlags.Static);

        public bool IsTargetSql64Bit()
        {
            using (var conn = new SqlConnection(ContextFactory.GetSqlMasterConnectionString()))
            using (var cmd = new SqlCommand("SELECT @@VERSION", conn))
            {
                conn.Open();
                return Convert.ToString(cmd.ExecuteScalar()).IndexOf("64", StringComparison.Ordinal) >= 0;
            }
        }

        public bool IsDestinationInUse()
        {
            lock (destinationLock) return destinationInUse;
        }

        public void AcquireDestinationLock()
        {
            lock (destinationLock) destinationInUse = true;
        }

        public void ReleaseDestinationLock()
        {
            lock (destinationLock) destinationInUse = false;
        }
    }
}
