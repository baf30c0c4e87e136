/*
 * Defines the Entity Framework surface that every repository works through: one DbSet per company
 * table (masters, vouchers, configuration, users, GST returns, cloud sync and more), SaveChanges,
 * Entry, the Database facade and methods that create tables. ContextFactory hands out the SQL
 * Server or Access implementation, and InfrastructureInitializer passes one instance to every
 * repository's constructor. Pending changes of all of them therefore go out together on the next
 * SaveChanges any of them makes. It extends IDisposable, and a caller of
 * ContextFactory.CreateContext owns and disposes the context it gets.
 */
using Domain.Entities;
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;

namespace Infrastructure.Database.DatabaseContext
{
    public interface IMasterDbContext : IDisposable
    {
        /// <summary>
        /// Every kind of master lives in this one table; repositories tell the kinds apart by
        /// MasterType and look rows up by Code or Name.
        /// </summary>
        DbSet<Master1Entity> Master1Set { get; }
        /// <summary>
        /// Address rows are keyed by CMASTERID, the master code as text, so a lookup converts the
        /// code to a string first; a master can have several rows, and the first by ID is its main
        /// one.
        /// </summary>
        DbSet<MasterAddressInfoEntity> MasterAddressInfoSet { get; }
        DbSet<Tran1Entity> Tran1Set { get; }
        DbSet<Tran10Entity> Tran10Set { get; }
        DbSet<Tran2Entity> Tran2Set { get; }
        DbSet<Tran3Entity> Tran3Set { get; }
        DbSet<Tran4Entity> Tran4Set { get; }
        DbSet<DailySumEntity> DailySumSet { get; }
        DbSet<Tran5Entity> Tran5Set { get; }
        DbSet<Tran6Entity> Tran6Set { get; }
        DbSet<BillingDetEntity> BillingDetSet { get; }
        DbSet<ChecklistEntity> ChecklistSet { get; }
        DbSet<ChecklistOldEntity> ChecklistOldSet { get; }
        /// <summary>
        /// A general key–value store: RecType names the kind of record, Code the instance, and
        /// Value holds the payload as JSON or XML text (see the RECTYPE_ constants of the
        /// repositories).
        /// </summary>
        DbSet<ConfigEntity> ConfigSet { get; }
        /// <summary>
        /// Account freezes: Featureno is the master code, Forms its type, Allowedtill the date it
        /// is frozen up to.
        /// </summary>
        DbSet<AccountFreezeConfigEntity> AccountFreezeConfigSet { get; }
        DbSet<VchOtherInfoEntity> VchOtherInfoSet { get; }
        DbSet<Folio1Entity> Folio1Set { get; }
        DbSet<Help1Entity> Help1Set { get; }
        DbSet<Help2Entity> Help2Set { get; }
        DbSet<MasterSupportEntity> MasterSupportSet { get; }
        DbSet<MastFootPrintEntity> MastFootPrintSet { get; }
        DbSet<FAQGroupEntity> FAQGroupSet { get; }
        DbSet<UserPreferences1Entity> UserPreferences1Set { get; }
        DbSet<POSDetEntity> POSDetSet { get; }
        DbSet<VchGSTSumItemWiseEntity> VchGSTSumItemWiseSet { get; }
        DbSet<VchConfigurationEntity> VchConfigurationSet { get; }
        DbSet<GSTITCPendingVchDetEntity> GSTITCPendingVchDetSet { get; }
        DbSet<GSTStatusDetEntity> GSTStatusDetSet { get; }
        DbSet<VchVatSumEntity> VchVatSumSet { get; }
        /// <summary>
        /// Writes the tracked changes of every repository sharing this context, not only the
        /// caller's.
        /// </summary>
        int SaveChanges();

        /// <summary>
        /// Serial and batch rows of items: RecordType separates serials from batches, VoucherCode 0
        /// marks opening stock, and sale rows carry the Mrp and Price that the barcode and invoice
        /// lookups read.
        /// </summary>
        DbSet<ItemSerialNoEntity> ItemSerialNoSet { get; set; }
        DbSet<ItemParamDetEntity> ItemParamDetSet { get; set; }

        // User Management DbSets
        DbSet<UserProfileEntity> UserProfileSet { get; set; }
        DbSet<UserGeneralRightsEntity> UserGeneralRightsSet { get; set; }
        DbSet<UserBackDateRightsEntity> UserBackDateRightsSet { get; set; }
        DbSet<UserLoginScheduleEntity> UserLoginScheduleSet { get; set; }
        DbSet<UserMasterControlRightsEntity> UserMasterControlRightsSet { get; set; }
        DbSet<UserMenuPermissionsEntity> UserMenuPermissionsSet { get; set; }
        DbSet<UserMastVchPermissionsEntity> UserMastVchPermissionsSet { get; set; }
        DbSet<UserReportsNConfigRightsEntity> UserReportsNConfigRightsSet { get; set; }
        DbSet<CacheStoreEntity> CacheStoreSet { get; set; }
        DbSet<UserControlEntity> UserControlSet { get; set; }
        DbSet<UserPreferencesEntity> UserPreferencesSet { get; set; }
        DbSet<MobileUserEntity> MobileUserSet { get; set; }
        DbSet<MobileUserPreferenceEntity> MobileUserPreferenceSet { get; set; }
        DbSet<PrinterRepsEntity> PrinterRepsSet { get; set; }
        DbSet<BusyUserLogEntity> BusyUserLogSet { get; set; }
        DbSet<VchDataMobileAppEntity> VchDataMobileAppSet { get; set; }
        /// <summary>
        /// CloudSyncIncr queues changed masters and vouchers under a Guid sync code,
        /// CloudSyncIncrDet holds their detail rows by Crid, and CloudSyncStatus records each
        /// finished bulk upload.
        /// </summary>
        DbSet<CloudSyncStatusEntity> CloudSyncStatusSet { get; set; }
        DbSet<CloudSyncIncrEntity> CloudSyncIncrSet { get; set; }
        DbSet<CloudSyncIncrDetEntity> CloudSyncIncrDetSet { get; set; }
        DbSet<RepOptValuesEntity> RepOptValuesSet { get; set; }
        DbSet<ReportNotesEntity> ReportNotesSet { get; set; }
        DbSet<MastVchListingFiltersEntity> MastVchListingFiltersSet { get; set; }
        /// <summary>
        /// BarCodeRepository calls ensureBarcodePrintFormatTableExists before it reads or adds
        /// layouts in this set.
        /// </summary>
        DbSet<BarcodePrintFormatEntity> BarcodePrintFormatSet { get; set; }
        DbSet<ImagesEntity> ImagesSet { get; set; }

        // GST/Vat-related tables
        DbSet<HSNDetPortalWiseEntity> HSNDetPortalWiseSet { get; set; }
        DbSet<GSTR1InfoEntity> GSTR1InfoSet { get; set; }
        DbSet<GSTR2AInfoEntity> GSTR2AInfoSet { get; set; }
        DbSet<GSTR2BInfoEntity> GSTR2BInfoSet { get; set; }
        DbSet<GSTR3BInfoEntity> GSTR3BInfoSet { get; set; }
        DbSet<GSTR9InfoEntity> GSTR9InfoSet { get; set; }
        DbSet<GSTR9Table8AInfoEntity> GSTR9Table8AInfoSet { get; set; }
        DbSet<GSTR4AnnualInfoEntity> GSTR4AnnualInfoSet { get; set; }
        DbSet<TDSTCSCreditInfoEntity> TDSTCSCreditInfoSet { get; set; }
        DbSet<TDSEntity> TDSSet { get; set; }
        DbSet<IMSInfoEntity> IMSInfoSet { get; set; }
        DbSet<GSTOnlineActivityLogEntity> GSTOnlineActivityLogSet { get; set; }
        DbSet<GstInfoEntity> GstInfoSet { get; set; }
        DbSet<GetGeneratedEWayBillDetEntity> GetGeneratedEWayBillDetSet { get; set; }

        // table generate
        void ensureUserTablesExist();
        bool createTableWithCon(string createScript);
        void ensureGSTTablesExist();
        void ensureRepOptValuesTableExists();
        void ensureDashboardTableExists();
        void ensureBarcodePrintFormatTableExists();
        /// <summary>
        /// The EF Database facade: its Connection is what ContextFactory.KeepConnectionOpen and
        /// CommonRepository.getDataTable open and close directly, and SqlQuery runs raw SQL such as
        /// the financial-year existence check.
        /// </summary>
        System.Data.Entity.Database Database { get; }

        /// <summary>
        /// Gives the change-tracking entry of an entity, for reading its state or original values
        /// or setting its state.
        /// </summary>
        DbEntityEntry Entry(object entity);
    }
}
