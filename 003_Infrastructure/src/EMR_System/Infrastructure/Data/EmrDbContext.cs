/*
 * Exposes the hospital records, users and roles as one Entity Framework 6 context over a
 * connection the caller supplies. OnModelCreating builds the model: it sets the EMR schema, keeps
 * table names singular, adds date-time conventions and registers one configuration class per
 * entity. It also installs a soft-delete filter, so queries on ISoftDeletable entities skip rows
 * whose DeletedOn has a value. The filter is registered under a name from
 * ExtensionMethods.FilterNames, so code that turns it off or on must use that same constant.
 */
using EMR_System.Infrastructure.Data.Configuration;
using Domain.Entities;
using EntityFramework.DynamicFilters;
using System.Data.Common;
using System.Data.Entity;
using Infrastructure.Data.Configuration;
using Application;


namespace EMR_System.Infrastructure.Data
{
    public class EmrDbContext : DbContext
    {
        /// <summary>
        /// When contextOwnsConnection is true, disposing the context also disposes the connection;
        /// when it is false, the caller must close the connection.
        /// </summary>
        public EmrDbContext(DbConnection connection, bool contextOwnsConnection)
          : base(connection, contextOwnsConnection)
        {
        }

        // Entity Sets

        public DbSet<BillingRecord> BillingRecords { get; set; }
        public DbSet<Department> Departments { get; set; }
        public DbSet<Doctor> Doctors { get; set; }
        public DbSet<EmergencyVisit> EmergencyVisits { get; set; }
        public DbSet<HospitalRoom> HospitalRooms { get; set; }
        public DbSet<HospitalRoomAss> HospitalRoomAsses { get; set; }
        public DbSet<MedicalService> MedicalServices { get; set; }
        public DbSet<MedicalServiceType> MedicalServiceTypes { get; set; }
        public DbSet<Nurse> Nurses { get; set; }
        public DbSet<Patient> Patients { get; set; }
        public DbSet<PatientStatus> PatientStatuses { get; set; }
        public DbSet<User> Users { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<MigrationEntity> MigrationHistory { get; set; }

        // Configurations

        protected override void OnModelCreating(DbModelBuilder builder)
        {
            // Tables with no explicit schema are created in the EMR schema instead of the default
            // one.
            builder.HasDefaultSchema("EMR");

            // Rules
            builder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();
            // With both pluralizing conventions removed, names follow the class, for example Role
            // maps to EMR.Role, not EMR.Roles.
            builder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingEntitySetNameConvention>();
            builder.Conventions.Add(new DateTimeConvention());
            builder.Conventions.Add(new DateTimeNullableConvention());

            // Configurations
            builder.Configurations.Add(new BillingRecordConfiguration());
            builder.Configurations.Add(new DepartmentConfiguration());
            builder.Configurations.Add(new DoctorConfiguration());
            builder.Configurations.Add(new EmergencyVisitConfiguration());
            builder.Configurations.Add(new HospitalRoomConfiguration());
            builder.Configurations.Add(new HospitalRoomAssConfiguration());
            builder.Configurations.Add(new MedicalServiceConfiguration());
            builder.Configurations.Add(new MedicalServiceTypeConfiguration());
            builder.Configurations.Add(new NurseConfiguration());
            builder.Configurations.Add(new PatientConfiguration());
            builder.Configurations.Add(new PatientStatusConfiguration());
            builder.Configurations.Add(new UserConfiguration());
            builder.Configurations.Add(new RoleConfiguration());
            builder.Configurations.Add(new MigrationHistoryConfiguration());

            // Query filters
            builder.Filter(
                ExtensionMethods.FilterNames.NotDeleted,
                (ISoftDeletable entity) => entity.DeletedOn == null);
        }
    }
}
