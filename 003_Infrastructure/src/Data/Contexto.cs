/*
 * Entity Framework 6 context that names every table set and fixes how the class hierarchies and
 * relationships map onto the database. All device types share one table and are told apart by a
 * TipoDispositivo column. The two autonomous-unit types share another table, with a TipoUL column.
 * The relationship setup decides which deletes cascade to child rows and which are blocked while
 * references remain. Every Dao in this folder creates its own Contexto per call and relies on this
 * mapping.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using Domain;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace Data
{
    public class Contexto:DbContext
    {
        /// <summary>
        /// "DefaultStringConnection" is resolved by Entity Framework as the name of a connection
        /// string in the application's configuration.
        /// </summary>
        public Contexto() : base("DefaultStringConnection")
        {
        }

        public DbSet<ULBateria> ULBaterias { get; set; }
        public DbSet<ULSolar> ULSolares { get; set; }
        public DbSet<ULSoporteAutonomo> ULSoportesAutonomos { get; set; }

        public DbSet<Dispositivo> Dispositivos { get; set; }
        public DbSet<Actuador> Actuadores { get; set; }
        public DbSet<Foquito> Foquitos { get; set; }
        public DbSet<Buzzer> Buzzers { get; set; }
        public DbSet<Camara> Camaras { get; set; }
        public DbSet<Regador> Regadores { get; set; }
        public DbSet<Secuencial> Secuenciales { get; set; }

        public DbSet<Sensor> Sensores { get; set; }
        public DbSet<SensorDHT> SensoresDHT { get; set; }
        public DbSet<SensorDHTC> SensoresDHTC { get; set; }
        public DbSet<SensorDHTF> SensoresDHTF { get; set; }
        public DbSet<SensorHUMEDAD> SensoresHUMEDAD { get; set; }
        public DbSet<SensorLDR> SensoresLDR { get; set; }
        public DbSet<SensorREED> SensoresREED { get; set; }

        public DbSet<Medicion> Mediciones { get; set; }

        public DbSet<Nodo> Nodos { get; set; }
        public DbSet<Cable> Cables { get; set; }

        public DbSet<Usuario> Usuarios { get; set; }
        public DbSet<Rol> Roles { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // With pluralization off, a table name equals its class name unless ToTable gives one,
            // which is why the tables below are named explicitly as ULSoporteAutonomoes,
            // Dispositivoes and Nodoes.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();


            modelBuilder.Entity<ULSoporteAutonomo>().ToTable("ULSoporteAutonomoes");


            // Table-per-hierarchy mapping: saving a new Foquito writes a row to Dispositivoes with
            // TipoDispositivo = "Foquito", and reading that row back builds a Foquito. These
            // strings must stay in step with the names DispositivoFactory accepts and with the
            // "Sensor" check in MedicionDao.
            modelBuilder.Entity<Dispositivo>().Map<Dispositivo>(m => m.Requires("TipoDispositivo").HasValue("Generico")).ToTable("Dispositivoes");

            modelBuilder.Entity<Dispositivo>().Map<Actuador>(m => m.Requires("TipoDispositivo").HasValue("Actuador")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<Foquito>(m => m.Requires("TipoDispositivo").HasValue("Foquito")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<Buzzer>(m => m.Requires("TipoDispositivo").HasValue("Buzzer")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<Camara>(m => m.Requires("TipoDispositivo").HasValue("Camara")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<Regador>(m => m.Requires("TipoDispositivo").HasValue("Regador")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<Secuencial>(m => m.Requires("TipoDispositivo").HasValue("Secuencial")).ToTable("Dispositivoes");

            modelBuilder.Entity<Dispositivo>().Map<Sensor>(m => m.Requires("TipoDispositivo").HasValue("Sensor")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<SensorDHT>(m => m.Requires("TipoDispositivo").HasValue("SensorDHT")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<SensorDHTC>(m => m.Requires("TipoDispositivo").HasValue("SensorDHTC")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<SensorDHTF>(m => m.Requires("TipoDispositivo").HasValue("SensorDHTF")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<SensorHUMEDAD>(m => m.Requires("TipoDispositivo").HasValue("SensorHUMEDAD")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<SensorLDR>(m => m.Requires("TipoDispositivo").HasValue("SensorLDR")).ToTable("Dispositivoes");
            modelBuilder.Entity<Dispositivo>().Map<SensorREED>(m => m.Requires("TipoDispositivo").HasValue("SensorREED")).ToTable("Dispositivoes");

            // The same shared-table scheme applies to autonomous units, where TipoUL holds "Solar"
            // or "Bateria".
            modelBuilder.Entity<ULSoporteAutonomo>().Map<ULSolar>(m => m.Requires("TipoUL").HasValue("Solar")).ToTable("ULSoporteAutonomoes");
            modelBuilder.Entity<ULSoporteAutonomo>().Map<ULBateria>(m => m.Requires("TipoUL").HasValue("Bateria")).ToTable("ULSoporteAutonomoes");


            // Deleting a unit also deletes the devices linked to it through UL_Pertenece_Id.
            // Devices with a null key belong to no unit.
            modelBuilder.Entity<Dispositivo>()
                .HasOptional(d => d.ULPertenece)
                .WithMany(ul => ul.DispositivosLocales)
                .HasForeignKey(d => d.UL_Pertenece_Id)
                .WillCascadeOnDelete(true); 

            // Every measurement needs a sensor, and deleting the device removes its measurements.
            modelBuilder.Entity<Medicion>()
                .HasRequired(m => m.Sensor)
                .WithMany(s => s.Mediciones)
                .HasForeignKey(m => m.Sensor_Id)
                .WillCascadeOnDelete(true); 

            // Both cable ends point at Nodo without cascade, so a node still used as either end of
            // a cable cannot be deleted until the cable is removed. The foreign key would reject
            // it.
            modelBuilder.Entity<Cable>()
                .HasRequired(c => c.nodoInicio)
                .WithMany()
                .HasForeignKey(c => c.nodoInicioId)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Cable>()
                .HasRequired(c => c.nodoFin)
                .WithMany()
                .HasForeignKey(c => c.nodoFinId)
                .WillCascadeOnDelete(false);

            // Deleting the unit deletes its cables.
            modelBuilder.Entity<Cable>()
                .HasRequired(c => c.ULPertenece)
                .WithMany()
                .HasForeignKey(c => c.UL_Pertenece_Id)
                .WillCascadeOnDelete(true);

            // Deleting a device deletes the nodes connected to it, along with their rows.
            modelBuilder.Entity<Nodo>()
                .HasOptional(n => n.DispositivoConectado)
                .WithMany()
                .HasForeignKey(n => n.DispositivoConectadoId)
                .WillCascadeOnDelete(true);

            // With no cascade, deleting a role that users still reference is rejected by the
            // database.
            modelBuilder.Entity<Usuario>()
                .HasOptional(u => u.Rol)
                .WithMany()
                .HasForeignKey(u => u.Rol_Id)
                .WillCascadeOnDelete(false);

            modelBuilder.Entity<Domain.Nodo>()
                .ToTable("Nodoes")
                .HasOptional(n => n.DispositivoConectado);

            base.OnModelCreating(modelBuilder);
        }
    }
}
