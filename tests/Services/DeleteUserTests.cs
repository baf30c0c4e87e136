// Deleting a user as the user screens do (UserService.deleteUser): the company's user and the engine's user row
// (USER_MAST master) go, so the next company open neither lists nor maps it back; a user whose rights another
// user reads is refused with the reason.
using System.Collections.Generic;
using System.Linq;
using Controller.Authorization.AuthServices;
using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Services
{
    [Collection("UserSession")]
    public class DeleteUserTests
    {
        [Fact]
        public void DeletedUser_IsNotInTheLoginList_AndCannotLogInWithAnyPassword()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new UserRepository(db);
            var users = new UserService(repo);
            var login = new LoginService(repo);
            db.Master1Set.Add(new Master1Entity { Code = 5, MasterType = MasterConstants.USER_MAST, Name = "CLERK" });
            db.Master1Set.Add(new Master1Entity { Code = 6, MasterType = MasterConstants.USER_MAST, Name = "ANNA" });
            db.SaveChanges();
            users.mapUsers(users.setupExistingUsers());
            UserProfileDTO clerk = users.setupExistingUsers().Single(u => u.userName == "CLERK");
            Assert.False(users.mapUsers(new List<UserProfileDTO> { new UserProfileDTO { userId = clerk.userId, userName = "CLERK", password = "Secret1" } }, true).authFailed);

            Assert.True(users.deleteUser("CLERK", out string message), message);
            Assert.Equal("User 'CLERK' deleted successfully.", message);

            // The next company open maps the engine's users again before the login list shows.
            users.mapUsers(users.setupExistingUsers());
            Assert.Equal(new[] { "ANNA" }, users.setupExistingUsers().Select(u => u.userName));
            Assert.DoesNotContain("CLERK", users.getUserList());
            Assert.False(login.authenticate("CLERK", "SECRET1", out _));
            Assert.False(login.authenticate("CLERK", "", out _));
            Assert.False(users.deleteUser("CLERK", out message));
        }

        [Fact]
        public void UserWhoseRightsAnotherUserReads_IsRefusedWithTheReason()
        {
            var repo = new UserRepository(new InMemoryMasterDbContext());
            var users = new UserService(repo);
            string msg = "";
            Assert.True(users.createSubUser(new UserProfileDTO { userName = "CLERK" }, null, null, null, null, null, null, null, null, null, true, 1, null, "pw", true, ref msg), msg);
            Assert.True(users.createSubUser(new UserProfileDTO { userName = "ANNA" }, new UserGeneralPermissionsDTO { readCtrlFromOtherUser = true, userNameForCtrl = "CLERK" },
                null, null, null, null, null, null, null, null, true, 1, null, "pw", true, ref msg), msg);

            Assert.False(users.deleteUser("CLERK", out string message));
            Assert.Equal("User 'CLERK' cannot be deleted: its rights are used by ANNA.", message);
            Assert.Contains("CLERK", users.getUserList());

            Assert.True(users.deleteUser("ANNA", out message), message);
            Assert.True(users.deleteUser("CLERK", out message), message);
        }
    }
}
