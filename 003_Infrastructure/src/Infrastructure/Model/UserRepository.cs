/*
 * Stores and loads users through an Entity Framework 6 context supplied by the caller, wrapping
 * results in a Result so callers test for success. Create, update and delete each save at once; id
 * lookups turn a missing row into the UserNotFound failure.
 */
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.Linq;
using System.Threading.Tasks;
using Controller.Interface;
using Domain;
using Infrastructure.Shared;

namespace Infrastructure.Model
{
    public class UserRepository : IUserRepository
    {
        /// <summary>
        /// Never disposed here, so the caller controls the context's lifetime.
        /// </summary>
        private readonly DataContext _context;

        public UserRepository(DataContext context)
        {
            _context = context;
        }

        public async Task<Result<bool>> CreateUserAsync(UserEntity userEntity)
        {
            _context.Users.Add(userEntity);
            // Save errors, such as a key conflict, propagate as exceptions rather than a Failure
            // result.
            await _context.SaveChangesAsync();

            return Result<bool>.Success(true);
        }

        public async Task<Result<UserEntity>> ReadUserAsync(double id)
        {
            var userEntity = await _context.Users.FirstOrDefaultAsync(u => u.Id == id);
            
            if (userEntity == null)
            {
                return Result<UserEntity>.Failure(Errors.UserNotFound);
            }

            return Result<UserEntity>.Success(userEntity);
        }

        public async Task<Result<bool>> UpdateUserAsync(UserEntity userEntity)
        {
            // The existence check makes an unknown id a Failure rather than letting AddOrUpdate
            // insert it.
            var existingUser = await _context.Users.FindAsync(userEntity.Id);

            if (existingUser == null)
            {
                return Result<bool>.Failure(Errors.UserNotFound);
            }

            _context.Users.AddOrUpdate(userEntity);
            await _context.SaveChangesAsync();
            
            return Result<bool>.Success(true);
        }

        public async Task<Result<bool>> DeleteUserAsync(double id)
        {
            var existingUser = await _context.Users.FirstOrDefaultAsync(u => u.Id == id);
            
            if (existingUser == null)
            {
                return Result<bool>.Failure(Errors.UserNotFound);
            }

            // Remove needs a tracked entity, which is why the row is loaded first.
            _context.Users.Remove(existingUser);
            await _context.SaveChangesAsync();
            
            return Result<bool>.Success(true);
        }
        
        public async Task<Result<PagedEntity<ReadUserEntity>>> ReadUsersAsync(int page, int pageSize)
        {
            // The two queries are awaited in turn because one EF context does not allow concurrent
            // async operations.
            var readUsers = await _context.Users.PageResult(page, pageSize).ToListAsync();
            // Counts all users, not just this page, so callers can derive the page count; 45 users
            // at pageSize 20 gives 3 pages.
            var count = await _context.Users
                .LongCountAsync();

            if (readUsers == null)
            {
                return Result<PagedEntity<ReadUserEntity>>.Failure(Errors.GetUsersFailed);
            }

            return Result<PagedEntity<ReadUserEntity>>.Success(new PagedEntity<ReadUserEntity>
            {
                Entities = readUsers,
                Count = count
            });
        }
    }
}
