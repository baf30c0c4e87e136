/*
 * Entity Framework context using the DefaultConnection connection string, exposing stored Track
 * entities for querying.
 */
namespace Infrastructure
{
    using Domain.Entities;
    using System.Data.Entity;

    public class ApplicationDbContext : DbContext
    {
        public ApplicationDbContext() : base("DefaultConnection")
        {
        }
        public DbSet<Track> Tracks { get; set; }
    }
}
