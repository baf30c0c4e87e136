using System.Data.Entity;
using Domain.Entity;

namespace Infrastructure
{
    public class CryptographyContext : DbContext
    {
        /// <summary>
        /// Passes "ComputingCrypto" to DbContext as the name or connection string it uses to reach
        /// the store.
        /// </summary>
        public CryptographyContext() : base("ComputingCrypto")
        {
            
        }
        
        public DbSet<User> Users { get; set; }
        public DbSet<Subject> Subjects { get; set; }
        public DbSet<Course> Courses { get; set; }
        public DbSet<Enrollment> Enrollments { get; set; }
    }
}
