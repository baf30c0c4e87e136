/*
 * Sets how Entity Framework 6 maps User: length limits and required flags on its columns, an
 * optional link to a department, and a many-to-many link through a join table.
 */
using EMR_System.Domain.Entities;
using EMR_System.Domain.Enums;
using System.Data.Entity.ModelConfiguration;

namespace EMR_System.Infrastructure.Data.Configuration
{
    public class UserConfiguration : EntityTypeConfiguration<User>
    {
        public UserConfiguration()
        {
            this.Property(r => r.Username).HasMaxLength(50).IsRequired();
            this.Property(r => r.PasswordHash).HasMaxLength(256).IsRequired();
            this.Property(r => r.FirstName).HasMaxLength(50).IsRequired();
            this.Property(r => r.LastName).HasMaxLength(50).IsRequired();
            this.Property(r => r.Email).HasMaxLength(100).IsRequired();
            this.Property(r => r.PhoneNumber).HasMaxLength(20).IsOptional();
            this.Property(r => r.IsActive).IsRequired();

            // Cascade delete is turned off, so removing a department does not also remove the
            // users that point to it.
            this.HasOptional(d => d.Department)
                .WithMany(d => d.Users)
                .HasForeignKey(d => d.DepartmentId)
                .WillCascadeOnDelete(false);


            // The link rows live in a UserRoles join table keyed by UserId and RoleId, with no
            // entity class of its own.
            this.HasMany(r => r.UserRoles)
                .WithMany(r => r.Users)
                .Map(r =>
                {
                    r.ToTable("UserRoles");
                    r.MapLeftKey("UserId");
                    r.MapRightKey("RoleId");
                });

        }
    }
}
