using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using Domain.Entities;

namespace Infrastructure.Database.DatabaseContext
{
    /// <summary>
    /// EF6 context over one company database for one financial year; the Access and SQL Server
    /// contexts differ only in their connection and in the column types of the tables they create.
    /// Each set maps to the table named after its entity without the "Entity" suffix (Master1Entity -> Master1).
    /// </summary>
    public abstract class MasterDbContext : DbContext, IMasterDbContext
    {
        static MasterDbContext()
        {
            // The company databases are made and upgraded by the program itself, never by EF.
            System.Data.Entity.Database.SetInitializer<AccessDbContext>(null);
            System.Data.Entity.Database.SetInitializer<SqlServerDbContext>(null);
        }

        protected MasterDbContext(DbConnection connection, bool ownsConnection) : base(connection, ownsConnection)
        {
        }

        public DbSet<Master1Entity> Master1Set { get; set; }
        public DbSet<MasterAddressInfoEntity> MasterAddressInfoSet { get; set; }
        public DbSet<Tran1Entity> Tran1Set { get; set; }
        public DbSet<Tran10Entity> Tran10Set { get; set; }
        public DbSet<Tran2Entity> Tran2Set { get; set; }
        public DbSet<Tran3Entity> Tran3Set { get; set; }
        public DbSet<Tran4Entity> Tran4Set { get; set; }
        public DbSet<DailySumEntity> DailySumSet { get; set; }
        public DbSet<Tran5Entity> Tran5Set { get; set; }
        public DbSet<Tran6Entity> Tran6Set { get; set; }
        public DbSet<BillingDetEntity> BillingDetSet { get; set; }
        public DbSet<ChecklistEntity> ChecklistSet { get; set; }
        public DbSet<ChecklistOldEntity> ChecklistOldSet { get; set; }
        public DbSet<ConfigEntity> ConfigSet { get; set; }
        public DbSet<AccountFreezeConfigEntity> AccountFreezeConfigSet { get; set; }
        public DbSet<VchOtherInfoEntity> VchOtherInfoSet { get; set; }
        public DbSet<Folio1Entity> Folio1Set { get; set; }
        public DbSet<Help1Entity> Help1Set { get; set; }
        public DbSet<Help2Entity> Help2Set { get; set; }
        public DbSet<MasterSupportEntity> MasterSupportSet { get; set; }
        public DbSet<MastFootPrintEntity> MastFootPrintSet { get; set; }
        public DbSet<FAQGroupEntity> FAQGroupSet { get; set; }
        public DbSet<UserPreferences1Entity> UserPreferences1Set { get; set; }
        public DbSet<POSDetEntity> POSDetSet { get; set; }
        public DbSet<VchGSTSumItemWiseEntity> VchGSTSumItemWiseSet { get; set; }
        public DbSet<VchConfigurationEntity> VchConfigurationSet { get; set; }
        public DbSet<GSTITCPendingVchDetEntity> GSTITCPendingVchDetSet { get; set; }
        public DbSet<GSTStatusDetEntity> GSTStatusDetSet { get; set; }
        public DbSet<VchVatSumEntity> VchVatSumSet { get; set; }
        public DbSet<ItemSerialNoEntity> ItemSerialNoSet { get; set; }
        public DbSet<ItemParamDetEntity> ItemParamDetSet { get; set; }
        public DbSet<UserProfileEntity> UserProfileSet { get; set; }
        public DbSet<UserGeneralRightsEntity> UserGeneralRightsSet { get; set; }
        public DbSet<UserBackDateRightsEntity> UserBackDateRightsSet { get; set; }
        public DbSet<UserLoginScheduleEntity> UserLoginScheduleSet { get; set; }
        public DbSet<UserMasterControlRightsEntity> UserMasterControlRightsSet { get; set; }
        public DbSet<UserMenuPermissionsEntity> UserMenuPermissionsSet { get; set; }
        public DbSet<UserMastVchPermissionsEntity> UserMastVchPermissionsSet { get; set; }
        public DbSet<UserReportsNConfigRightsEntity> UserReportsNConfigRightsSet { get; set; }
        public DbSet<CacheStoreEntity> CacheStoreSet { get; set; }
        public DbSet<UserControlEntity> UserControlSet { get; set; }
        public DbSet<UserPreferencesEntity> UserPreferencesSet { get; set; }
        public DbSet<MobileUserEntity> MobileUserSet { get; set; }
        public DbSet<MobileUserPreferenceEntity> MobileUserPreferenceSet { get; set; }
        public DbSet<PrinterRepsEntity> PrinterRepsSet { get; set; }
        public DbSet<BusyUserLogEntity> BusyUserLogSet { get; set; }
        public DbSet<VchDataMobileAppEntity> VchDataMobileAppSet { get; set; }
        public DbSet<CloudSyncStatusEntity> CloudSyncStatusSet { get; set; }
        public DbSet<CloudSyncIncrEntity> CloudSyncIncrSet { get; set; }
        public DbSet<CloudSyncIncrDetEntity> CloudSyncIncrDetSet { get; set; }
        public DbSet<RepOptValuesEntity> RepOptValuesSet { get; set; }
        public DbSet<ReportNotesEntity> ReportNotesSet { get; set; }
        public DbSet<MastVchListingFiltersEntity> MastVchListingFiltersSet { get; set; }
        public DbSet<BarcodePrintFormatEntity> BarcodePrintFormatSet { get; set; }
        public DbSet<ImagesEntity> ImagesSet { get; set; }
        public DbSet<HSNDetPortalWiseEntity> HSNDetPortalWiseSet { get; set; }
        public DbSet<GSTR1InfoEntity> GSTR1InfoSet { get; set; }
        public DbSet<GSTR2AInfoEntity> GSTR2AInfoSet { get; set; }
        public DbSet<GSTR2BInfoEntity> GSTR2BInfoSet { get; set; }
        public DbSet<GSTR3BInfoEntity> GSTR3BInfoSet { get; set; }
        public DbSet<GSTR9InfoEntity> GSTR9InfoSet { get; set; }
        public DbSet<GSTR9Table8AInfoEntity> GSTR9Table8AInfoSet { get; set; }
        public DbSet<GSTR4AnnualInfoEntity> GSTR4AnnualInfoSet { get; set; }
        public DbSet<TDSTCSCreditInfoEntity> TDSTCSCreditInfoSet { get; set; }
        public DbSet<TDSEntity> TDSSet { get; set; }
        public DbSet<IMSInfoEntity> IMSInfoSet { get; set; }
        public DbSet<GSTOnlineActivityLogEntity> GSTOnlineActivityLogSet { get; set; }
        public DbSet<GstInfoEntity> GstInfoSet { get; set; }
        public DbSet<GetGeneratedEWayBillDetEntity> GetGeneratedEWayBillDetSet { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            ConfigureModel(modelBuilder);
            base.OnModelCreating(modelBuilder);
        }

        /// <summary>
        /// The company model: every entity of IMasterDbContext's sets, each on its table.
        /// </summary>
        public static void ConfigureModel(DbModelBuilder modelBuilder)
        {
            var entityTypes = entityTypesOfSets();
            var unmappable = new List<Type>();
            foreach (var type in entityTypes)
            {
                if (KeyOf(type).Count == 0) unmappable.Add(type);
                else modelBuilder.RegisterEntityType(type);
            }
            // Entities with no column that can serve as key are not mapped; their sets cannot be queried.
            modelBuilder.Ignore(unmappable);
            modelBuilder.Types().Where(t => t.GetCustomAttribute<System.ComponentModel.DataAnnotations.Schema.TableAttribute>() == null)
                .Configure(c => c.ToTable(TableNameOf(c.ClrType)));
            // EF cannot read a string from an image column (UserControlEntity.UserImage asks for
            // one); such text is kept as ntext so the model builds.
            modelBuilder.Entity<UserControlEntity>().Property(e => e.UserImage).HasColumnType("ntext");
            modelBuilder.Types().Configure(c =>
            {
                foreach (var alias in AliasProperties(c.ClrType)) c.Ignore(alias);
                // Rows of other tables hung on an entity (Master1Entity.AddressInfo) are loaded and
                // saved by the repositories themselves, not through relationships.
                foreach (var nav in c.ClrType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                             .Where(p => entityTypes.Contains(p.PropertyType)
                                         || (p.PropertyType.IsGenericType && p.PropertyType.GetGenericArguments().Any(entityTypes.Contains))))
                    c.Ignore(nav.Name);
                if (HasConventionKey(c.ClrType)) return;
                c.HasKey(KeyOf(c.ClrType));
                // The program numbers these keys itself (master and voucher codes, user ids, ...): the
                // database stores them as given and numbers none of them.
                foreach (var key in KeyOf(c.ClrType))
                    c.Property(key).HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.None);
            });
        }

        private static List<Type> entityTypesOfSets()
            => typeof(IMasterDbContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => p.PropertyType.GetGenericArguments()[0]).ToList();

        /// <summary>
        /// The tables of the company model (those of the mapped entities).
        /// </summary>
        public static List<string> ModelTables() => entityTypesOfSets().Where(t => KeyOf(t).Count > 0).Select(TableNameOf).ToList();

        /// <summary>
        /// Key columns of the tables whose entity names no Id (or the program numbers it): the master, voucher and user keys,
        /// else every non-nullable scalar column together.
        /// </summary>
        private static readonly Dictionary<Type, string[]> knownKeys = new Dictionary<Type, string[]>
        {
            { typeof(Master1Entity), new[] { "Code" } },
            // An address row: numbered by the program (AccountRepository.addressOf, BranchRepository).
            { typeof(MasterAddressInfoEntity), new[] { "ID" } },
            { typeof(Tran1Entity), new[] { "VchCode" } },
            { typeof(Tran2Entity), new[] { "VchCode", "RecType", "SrNo" } },
            // A reference row: its voucher (0 for an opening one), kind, account and serial number.
            { typeof(Tran3Entity), new[] { "VchCode", "RecType", "MasterCode1", "No" } },
            { typeof(ConfigEntity), new[] { "RecType", "Code" } },
            { typeof(FAQGroupEntity), new[] { "Code" } },
            { typeof(Folio1Entity), new[] { "Number" } },
            // A master's name or alias row under a browse record type and master series (Help1Store).
            { typeof(Help1Entity), new[] { "RecordType", "MasterSeries", "Code", "NameOrAlias" } },
            { typeof(Help2Entity), new[] { "RecordType", "MasterType", "Code" } },
            // The billing details of a voucher (InvoiceRepository.Billing.cs): one row per voucher.
            { typeof(BillingDetEntity), new[] { "VchCode" } },
            { typeof(UserProfileEntity), new[] { "userId" } },
            // A favourite: its user and node key (each user keeps his own, UserControlRepository).
            { typeof(UserControlEntity), new[] { "UserCode", "Name" } },
            { typeof(MobileUserEntity), new[] { "CUSERID" } },
            // Layouts are renamed and rewritten in place, so their key is the guid alone.
            { typeof(BarcodePrintFormatEntity), new[] { "Guid" } },
            // A kept image: its variant and master (ImageRepository keeps one per master and variant).
            { typeof(ImagesEntity), new[] { "RecordType", "Code" } },
            // Saved listing filters: one row per screen, voucher type and creator.
            { typeof(MastVchListingFiltersEntity), new[] { "ScreenType", "VoucherType", "CreatedByType", "UserCode" } },
            // Serial-number rows: kind, voucher (0 for an opening one), item, item line and the serial itself.
            { typeof(ItemSerialNoEntity), new[] { "RecordType", "VoucherCode", "ItemCode", "ItemSrNo", "SerialNo" } },
            // Parameter rows: voucher and their serial within it.
            { typeof(ItemParamDetEntity), new[] { "VoucherCode", "SerialNo" } },
            { typeof(UserPreferences1Entity), new[] { "Setting1", "Setting2", "Setting3", "Setting4", "Setting5", "Setting6" } },
            // A saved report option: its report, option and serial number.
            { typeof(RepOptValuesEntity), new[] { "CompanyId", "ReportId", "OptionId", "SequenceNo" } },
            // A saved GST return file: its return, source and financial month (GSTRepository.Returns.cs).
            { typeof(GSTR2AInfoEntity), new[] { "EntryType", "SourceType", "ExtTransId" } },
            // An invoice's IMS action: the buyer, supplier, invoice and section (GSTRepository.ITC.cs).
            { typeof(IMSInfoEntity), new[] { "BuyerGstin", "PartyGstin", "InvoiceNo", "Section" } },
            // A voucher's TDS line (TDSRepository.Refs.cs).
            { typeof(TDSEntity), new[] { "CompanyId", "VoucherType", "VoucherNo", "LineNo" } },
            // A carried pending ITC entry: its voucher code, financial year and voucher type (ITCPendingRepository).
            { typeof(GSTITCPendingVchDetEntity), new[] { "Number1", "Number2", "ShortValue" } },
        };

        protected static bool HasConventionKey(Type type)
            => !knownKeys.ContainsKey(type) && mappedProperties(type).Any(p => p.Name == "Id" || p.Name == type.Name + "Id"
                   || p.Name == "ID" || p.GetCustomAttribute<System.ComponentModel.DataAnnotations.KeyAttribute>() != null);

        public static List<string> KeyOf(Type type)
        {
            if (knownKeys.TryGetValue(type, out var known)) return known.ToList();
            var props = mappedProperties(type).ToList();
            var conventional = props.FirstOrDefault(p => p.Name == "Id" || p.Name == type.Name + "Id" || p.Name == "ID");
            if (conventional != null) return new List<string> { conventional.Name };
            return props.Where(p => isKeyType(p.PropertyType)).Select(p => p.Name).ToList();
        }

        private static bool isKeyType(Type t) => t == typeof(int) || t == typeof(short) || t == typeof(long) || t == typeof(byte) || t == typeof(string) || t == typeof(DateTime) || t == typeof(Guid);

        /// <summary>
        /// Mapped scalar properties: read/write, not [NotMapped], and not an alias of another
        /// property whose name differs only in case.
        /// </summary>
        private static IEnumerable<PropertyInfo> mappedProperties(Type type)
        {
            var aliases = new HashSet<string>(AliasProperties(type));
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && !aliases.Contains(p.Name)
                            && p.GetCustomAttribute<System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute>() == null);
        }

        /// <summary>
        /// Of properties whose names differ only in case, all but the one starting with a capital
        /// letter (the first, when none does): they read the same field, so one column serves.
        /// </summary>
        public static IEnumerable<string> AliasProperties(Type type)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .GroupBy(p => p.Name.ToUpperInvariant())
                .Where(g => g.Count() > 1)
                .SelectMany(g =>
                {
                    var keep = g.FirstOrDefault(p => char.IsUpper(p.Name[0])) ?? g.First();
                    return g.Where(p => p != keep).Select(p => p.Name);
                });
        }

        /// <summary>
        /// Table name of an entity class: its [Table] name, else the class name without "Entity".
        /// </summary>
        public static string TableNameOf(Type entityType)
        {
            var attr = entityType.GetCustomAttribute<System.ComponentModel.DataAnnotations.Schema.TableAttribute>();
            if (attr != null) return attr.Name;
            string name = entityType.Name;
            return name.EndsWith("Entity", StringComparison.Ordinal) ? name.Substring(0, name.Length - "Entity".Length) : name;
        }

        /// <summary>
        /// Column type of a property in this database's dialect.
        /// </summary>
        protected abstract string ColumnTypeOf(Type clrType, PropertyInfo property);

        /// <summary>
        /// True when the table is present in the database.
        /// </summary>
        protected abstract bool TableExists(string tableName);

        public void ensureUserTablesExist()
        {
            ensureTablesExist(typeof(UserProfileEntity), typeof(UserGeneralRightsEntity), typeof(UserBackDateRightsEntity),
                typeof(UserLoginScheduleEntity), typeof(UserMasterControlRightsEntity), typeof(UserMenuPermissionsEntity),
                typeof(UserMastVchPermissionsEntity), typeof(UserReportsNConfigRightsEntity), typeof(CacheStoreEntity),
                typeof(UserControlEntity), typeof(UserPreferencesEntity), typeof(MobileUserEntity), typeof(MobileUserPreferenceEntity),
                typeof(PrinterRepsEntity), typeof(BusyUserLogEntity), typeof(VchDataMobileAppEntity), typeof(CloudSyncStatusEntity),
                typeof(CloudSyncIncrEntity), typeof(CloudSyncIncrDetEntity), typeof(ReportNotesEntity), typeof(MastVchListingFiltersEntity));
        }

        public void ensureGSTTablesExist()
        {
            ensureTablesExist(typeof(HSNDetPortalWiseEntity), typeof(GSTR1InfoEntity), typeof(GSTR2AInfoEntity), typeof(GSTR2BInfoEntity),
                typeof(GSTR3BInfoEntity), typeof(GSTR9InfoEntity), typeof(GSTR9Table8AInfoEntity), typeof(GSTR4AnnualInfoEntity),
                typeof(TDSTCSCreditInfoEntity), typeof(TDSEntity), typeof(IMSInfoEntity), typeof(GSTOnlineActivityLogEntity),
                typeof(GstInfoEntity), typeof(GetGeneratedEWayBillDetEntity));
        }

        public void ensureRepOptValuesTableExists() => ensureTablesExist(typeof(RepOptValuesEntity));

        /// <summary>
        /// Makes every table of the company model that the database lacks (the database of a new company).
        /// </summary>
        public void ensureModelTablesExist()
        {
            ensureTablesExist(typeof(IMasterDbContext).GetProperties()
                .Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>))
                .Select(p => p.PropertyType.GetGenericArguments()[0]).ToArray());
            ensureDashboardTableExists();
        }

        public void ensureBarcodePrintFormatTableExists() => ensureTablesExist(typeof(BarcodePrintFormatEntity));

        /// <summary>
        /// The dashboard cache has no entity: its rows are read by the dashboard cache repository
        /// through SQL, one row per metric, period and voucher group.
        /// </summary>
        public void ensureDashboardTableExists()
        {
            if (TableExists(DashboardCacheTable)) return;
            createTableWithCon("CREATE TABLE " + DashboardCacheTable + " (dfs_grp_code " + ColumnTypeOf(typeof(int), null)
                + ", from_date " + ColumnTypeOf(typeof(DateTime), null) + ", to_date " + ColumnTypeOf(typeof(DateTime), null)
                + ", dimension_type " + ColumnTypeOf(typeof(string), null) + ", period_year " + ColumnTypeOf(typeof(double), null)
                + ", report_section " + ColumnTypeOf(typeof(string), null) + ", metric_value " + ColumnTypeOf(typeof(double), null)
                + ", refresh_date " + ColumnTypeOf(typeof(DateTime), null) + ")");
        }

        public const string DashboardCacheTable = "DashboardCache";

        public bool createTableWithCon(string createScript)
        {
            try
            {
                Database.ExecuteSqlCommand(createScript);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void ensureTablesExist(params Type[] entityTypes)
        {
            foreach (var type in entityTypes)
            {
                string table = TableNameOf(type);
                if (!TableExists(table))
                    createTableWithCon(CreateTableScript(type));
            }
        }

        /// <summary>
        /// CREATE TABLE script for an entity class: one column per public read/write property of a scalar type.
        /// </summary>
        public string CreateTableScript(Type entityType)
        {
            var columns = new List<string>();
            var aliases = new HashSet<string>(AliasProperties(entityType));
            foreach (var p in entityType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                // A property differing from another only in case reads the same field: one column serves both.
                if (!p.CanRead || !p.CanWrite || aliases.Contains(p.Name)) continue;
                if (p.GetCustomAttribute<System.ComponentModel.DataAnnotations.Schema.NotMappedAttribute>() != null) continue;
                Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
                if (!(t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(DateTime) || t == typeof(TimeSpan) || t == typeof(decimal) || t == typeof(byte[]) || t == typeof(Guid)))
                    continue;
                var colAttr = p.GetCustomAttribute<System.ComponentModel.DataAnnotations.Schema.ColumnAttribute>();
                string name = colAttr?.Name ?? p.Name;
                columns.Add("[" + name + "] " + ColumnTypeOf(t, p));
            }
            return "CREATE TABLE [" + TableNameOf(entityType) + "] (" + string.Join(", ", columns) + ")";
        }
    }
}
