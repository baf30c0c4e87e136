// In-memory stand-in for the company database, kept with the tests: every set of IMasterDbContext
// is a DbSet test double over a list, so the real repositories run on it without a database server.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Linq.Expressions;
using Domain.Entities;
using Infrastructure.Database.DatabaseContext;

namespace Tests.Infrastructure
{
    public class ListDbSet<T> : DbSet<T>, IQueryable<T>, IEnumerable<T> where T : class
    {
        private readonly ObservableCollection<T> data = new ObservableCollection<T>();
        private IQueryable<T> Query => data.AsQueryable();

        public override T Add(T entity) { data.Add(entity); return entity; }
        public override T Remove(T entity) { data.Remove(entity); return entity; }
        public override T Attach(T entity) { if (!data.Contains(entity)) data.Add(entity); return entity; }
        public override T Create() => Activator.CreateInstance<T>();
        public override IEnumerable<T> AddRange(IEnumerable<T> entities) { var list = entities.ToList(); foreach (var e in list) data.Add(e); return list; }
        public override IEnumerable<T> RemoveRange(IEnumerable<T> entities) { var list = entities.ToList(); foreach (var e in list) data.Remove(e); return list; }
        public override ObservableCollection<T> Local => data;

        Type IQueryable.ElementType => Query.ElementType;
        Expression IQueryable.Expression => Query.Expression;
        IQueryProvider IQueryable.Provider => Query.Provider;
        IEnumerator<T> IEnumerable<T>.GetEnumerator() => data.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => data.GetEnumerator();
    }

    public class InMemoryMasterDbContext : IMasterDbContext
    {
        public int SaveCount;

        public int SaveChanges() { SaveCount++; return 0; }
        public void ensureUserTablesExist() { }
        public bool createTableWithCon(string createScript) => true;
        public void ensureGSTTablesExist() { }
        public void ensureRepOptValuesTableExists() { }
        public void ensureDashboardTableExists() { }
        public void ensureBarcodePrintFormatTableExists() { }
        public System.Data.Entity.Database Database => null;
        public DbEntityEntry Entry(object entity) => null;
        public void Dispose() { }

        public DbSet<Master1Entity> Master1Set { get; set; } = new ListDbSet<Master1Entity>();
        public DbSet<MasterAddressInfoEntity> MasterAddressInfoSet { get; set; } = new ListDbSet<MasterAddressInfoEntity>();
        public DbSet<Tran1Entity> Tran1Set { get; set; } = new ListDbSet<Tran1Entity>();
        public DbSet<Tran10Entity> Tran10Set { get; set; } = new ListDbSet<Tran10Entity>();
        public DbSet<Tran2Entity> Tran2Set { get; set; } = new ListDbSet<Tran2Entity>();
        public DbSet<Tran3Entity> Tran3Set { get; set; } = new ListDbSet<Tran3Entity>();
        public DbSet<Tran4Entity> Tran4Set { get; set; } = new ListDbSet<Tran4Entity>();
        public DbSet<DailySumEntity> DailySumSet { get; set; } = new ListDbSet<DailySumEntity>();
        public DbSet<Tran5Entity> Tran5Set { get; set; } = new ListDbSet<Tran5Entity>();
        public DbSet<Tran6Entity> Tran6Set { get; set; } = new ListDbSet<Tran6Entity>();
        public DbSet<BillingDetEntity> BillingDetSet { get; set; } = new ListDbSet<BillingDetEntity>();
        public DbSet<ChecklistEntity> ChecklistSet { get; set; } = new ListDbSet<ChecklistEntity>();
        public DbSet<ChecklistOldEntity> ChecklistOldSet { get; set; } = new ListDbSet<ChecklistOldEntity>();
        public DbSet<ConfigEntity> ConfigSet { get; set; } = new ListDbSet<ConfigEntity>();
        public DbSet<AccountFreezeConfigEntity> AccountFreezeConfigSet { get; set; } = new ListDbSet<AccountFreezeConfigEntity>();
        public DbSet<VchOtherInfoEntity> VchOtherInfoSet { get; set; } = new ListDbSet<VchOtherInfoEntity>();
        public DbSet<Folio1Entity> Folio1Set { get; set; } = new ListDbSet<Folio1Entity>();
        public DbSet<Help1Entity> Help1Set { get; set; } = new ListDbSet<Help1Entity>();
        public DbSet<Help2Entity> Help2Set { get; set; } = new ListDbSet<Help2Entity>();
        public DbSet<MasterSupportEntity> MasterSupportSet { get; set; } = new ListDbSet<MasterSupportEntity>();
        public DbSet<MastFootPrintEntity> MastFootPrintSet { get; set; } = new ListDbSet<MastFootPrintEntity>();
        public DbSet<FAQGroupEntity> FAQGroupSet { get; set; } = new ListDbSet<FAQGroupEntity>();
        public DbSet<UserPreferences1Entity> UserPreferences1Set { get; set; } = new ListDbSet<UserPreferences1Entity>();
        public DbSet<POSDetEntity> POSDetSet { get; set; } = new ListDbSet<POSDetEntity>();
        public DbSet<VchGSTSumItemWiseEntity> VchGSTSumItemWiseSet { get; set; } = new ListDbSet<VchGSTSumItemWiseEntity>();
        public DbSet<VchConfigurationEntity> VchConfigurationSet { get; set; } = new ListDbSet<VchConfigurationEntity>();
        public DbSet<GSTITCPendingVchDetEntity> GSTITCPendingVchDetSet { get; set; } = new ListDbSet<GSTITCPendingVchDetEntity>();
        public DbSet<GSTStatusDetEntity> GSTStatusDetSet { get; set; } = new ListDbSet<GSTStatusDetEntity>();
        public DbSet<VchVatSumEntity> VchVatSumSet { get; set; } = new ListDbSet<VchVatSumEntity>();
        public DbSet<ItemSerialNoEntity> ItemSerialNoSet { get; set; } = new ListDbSet<ItemSerialNoEntity>();
        public DbSet<ItemParamDetEntity> ItemParamDetSet { get; set; } = new ListDbSet<ItemParamDetEntity>();
        public DbSet<UserProfileEntity> UserProfileSet { get; set; } = new ListDbSet<UserProfileEntity>();
        public DbSet<UserGeneralRightsEntity> UserGeneralRightsSet { get; set; } = new ListDbSet<UserGeneralRightsEntity>();
        public DbSet<UserBackDateRightsEntity> UserBackDateRightsSet { get; set; } = new ListDbSet<UserBackDateRightsEntity>();
        public DbSet<UserLoginScheduleEntity> UserLoginScheduleSet { get; set; } = new ListDbSet<UserLoginScheduleEntity>();
        public DbSet<UserMasterControlRightsEntity> UserMasterControlRightsSet { get; set; } = new ListDbSet<UserMasterControlRightsEntity>();
        public DbSet<UserMenuPermissionsEntity> UserMenuPermissionsSet { get; set; } = new ListDbSet<UserMenuPermissionsEntity>();
        public DbSet<UserMastVchPermissionsEntity> UserMastVchPermissionsSet { get; set; } = new ListDbSet<UserMastVchPermissionsEntity>();
        public DbSet<UserReportsNConfigRightsEntity> UserReportsNConfigRightsSet { get; set; } = new ListDbSet<UserReportsNConfigRightsEntity>();
        public DbSet<CacheStoreEntity> CacheStoreSet { get; set; } = new ListDbSet<CacheStoreEntity>();
        public DbSet<UserControlEntity> UserControlSet { get; set; } = new ListDbSet<UserControlEntity>();
        public DbSet<UserPreferencesEntity> UserPreferencesSet { get; set; } = new ListDbSet<UserPreferencesEntity>();
        public DbSet<MobileUserEntity> MobileUserSet { get; set; } = new ListDbSet<MobileUserEntity>();
        public DbSet<MobileUserPreferenceEntity> MobileUserPreferenceSet { get; set; } = new ListDbSet<MobileUserPreferenceEntity>();
        public DbSet<PrinterRepsEntity> PrinterRepsSet { get; set; } = new ListDbSet<PrinterRepsEntity>();
        public DbSet<BusyUserLogEntity> BusyUserLogSet { get; set; } = new ListDbSet<BusyUserLogEntity>();
        public DbSet<VchDataMobileAppEntity> VchDataMobileAppSet { get; set; } = new ListDbSet<VchDataMobileAppEntity>();
        public DbSet<CloudSyncStatusEntity> CloudSyncStatusSet { get; set; } = new ListDbSet<CloudSyncStatusEntity>();
        public DbSet<CloudSyncIncrEntity> CloudSyncIncrSet { get; set; } = new ListDbSet<CloudSyncIncrEntity>();
        public DbSet<CloudSyncIncrDetEntity> CloudSyncIncrDetSet { get; set; } = new ListDbSet<CloudSyncIncrDetEntity>();
        public DbSet<RepOptValuesEntity> RepOptValuesSet { get; set; } = new ListDbSet<RepOptValuesEntity>();
        public DbSet<ReportNotesEntity> ReportNotesSet { get; set; } = new ListDbSet<ReportNotesEntity>();
        public DbSet<MastVchListingFiltersEntity> MastVchListingFiltersSet { get; set; } = new ListDbSet<MastVchListingFiltersEntity>();
        public DbSet<BarcodePrintFormatEntity> BarcodePrintFormatSet { get; set; } = new ListDbSet<BarcodePrintFormatEntity>();
        public DbSet<ImagesEntity> ImagesSet { get; set; } = new ListDbSet<ImagesEntity>();
        public DbSet<HSNDetPortalWiseEntity> HSNDetPortalWiseSet { get; set; } = new ListDbSet<HSNDetPortalWiseEntity>();
        public DbSet<GSTR1InfoEntity> GSTR1InfoSet { get; set; } = new ListDbSet<GSTR1InfoEntity>();
        public DbSet<GSTR2AInfoEntity> GSTR2AInfoSet { get; set; } = new ListDbSet<GSTR2AInfoEntity>();
        public DbSet<GSTR2BInfoEntity> GSTR2BInfoSet { get; set; } = new ListDbSet<GSTR2BInfoEntity>();
        public DbSet<GSTR3BInfoEntity> GSTR3BInfoSet { get; set; } = new ListDbSet<GSTR3BInfoEntity>();
        public DbSet<GSTR9InfoEntity> GSTR9InfoSet { get; set; } = new ListDbSet<GSTR9InfoEntity>();
        public DbSet<GSTR9Table8AInfoEntity> GSTR9Table8AInfoSet { get; set; } = new ListDbSet<GSTR9Table8AInfoEntity>();
        public DbSet<GSTR4AnnualInfoEntity> GSTR4AnnualInfoSet { get; set; } = new ListDbSet<GSTR4AnnualInfoEntity>();
        public DbSet<TDSTCSCreditInfoEntity> TDSTCSCreditInfoSet { get; set; } = new ListDbSet<TDSTCSCreditInfoEntity>();
        public DbSet<TDSEntity> TDSSet { get; set; } = new ListDbSet<TDSEntity>();
        public DbSet<IMSInfoEntity> IMSInfoSet { get; set; } = new ListDbSet<IMSInfoEntity>();
        public DbSet<GSTOnlineActivityLogEntity> GSTOnlineActivityLogSet { get; set; } = new ListDbSet<GSTOnlineActivityLogEntity>();
        public DbSet<GstInfoEntity> GstInfoSet { get; set; } = new ListDbSet<GstInfoEntity>();
        public DbSet<GetGeneratedEWayBillDetEntity> GetGeneratedEWayBillDetSet { get; set; } = new ListDbSet<GetGeneratedEWayBillDetEntity>();
    }
}
