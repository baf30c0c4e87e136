/*
 * Maps the Role entity for Entity Framework 6, making Name a required column of at most 50
 * characters.
 */
using EMR_System.Domain.Entities;
using System.Data.Entity.ModelConfiguration;

namespace EMR_System.Infrastructure.Data.Configuration
{
    public class RoleConfiguration : EntityTypeConfiguration<Role>
    {
        public RoleConfiguration()
        {

            this.Property(p => p.Name).HasMaxLength(50).IsRequired();

        }
    }
}
