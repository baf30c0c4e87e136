using System.Data.Entity;
using System.Linq;
using Controller.Interfaces;

namespace Infrastructure.Database.DatabaseContext
{
    /// <summary>
    /// Groups the saves of one command: changes tracked on the context between BeginBatch and
    /// EndBatch are saved together on EndBatch(true) and thrown away on EndBatch(false).
    /// </summary>
    public class DbContextBatchController : IDbContextBatchController
    {
        private readonly IMasterDbContext context;
        private int depth;

        public DbContextBatchController(IMasterDbContext context)
        {
            this.context = context;
        }

        public bool InBatch => depth > 0;

        public void BeginBatch()
        {
            depth++;
        }

        public void EndBatch(bool commit)
        {
            if (depth > 0) depth--;
            if (depth > 0) return;
            if (commit)
            {
                context.SaveChanges();
                return;
            }
            if (context is DbContext dbContext)
            {
                foreach (var entry in dbContext.ChangeTracker.Entries().ToList())
                {
                    if (entry.State == EntityState.Added) entry.State = EntityState.Detached;
                    else if (entry.State == EntityState.Modified || entry.State == EntityState.Deleted) entry.Reload();
                }
            }
        }
    }
}
