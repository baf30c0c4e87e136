using System.Collections.Generic;
using System.Linq;
using Domain.Entities;
using Infrastructure.Repositories.EF;
using Xunit;

namespace Tests.Infrastructure
{
    public class UserRepositoryTests
    {
        [Fact]
        public void CreateUser_SaveRights_ReadBackByUserId_Delete()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new UserRepository(db);

            Assert.True(repo.createUser(new UserProfileEntity { userName = "admin", isSuperUser = true }, out _));
            Assert.False(repo.createUser(new UserProfileEntity { userName = " ADMIN " }, out string dup));
            Assert.Contains("already exists", dup);

            var profile = new UserProfileEntity { userName = "clerk", password = "x" };
            Assert.True(repo.saveUserPermissions(profile, 0, new UserGeneralRightsEntity { hddNo = "HDD1" },
                new List<UserMastVchPermissionsEntity> { new UserMastVchPermissionsEntity { EntityId = 9, Permission1 = true } },
                null, new List<UserMenuPermissionsEntity> { new UserMenuPermissionsEntity { Text1 = "M01" } },
                null, null, null, out string err), err);

            var clerk = repo.getUserProfileByUserName("Clerk", out _);
            Assert.Equal(2, clerk.userId);
            Assert.Equal("HDD1", repo.getHDDSerialNumber(clerk.userId, out _));
            Assert.True(repo.getUserMastVchPermissionsByUserId(clerk.userId, out _).Single().canCreate);
            Assert.Empty(repo.getUserMastVchPermissionsByUserId(1, out _));
            Assert.True(repo.checkIfUserExists(1, "clerk"));
            Assert.False(repo.checkIfUserExists(2, "clerk"));

            repo.deleteUser("clerk", out _);
            Assert.Null(repo.getUserProfileByUserName("clerk", out string notFound));
            Assert.NotEmpty(notFound);
            Assert.Empty(db.UserMenuPermissionsSet.ToList());
            Assert.Single(db.UserProfileSet.ToList());
        }

        [Fact]
        public void MasterCodesUnderGroup_FollowsSubgroups()
        {
            var db = new InMemoryMasterDbContext();
            db.Master1Set.Add(new Master1Entity { Code = 10, MasterType = 1, Name = "Debtors" });
            db.Master1Set.Add(new Master1Entity { Code = 11, MasterType = 1, Name = "North", ParentGroupCode = 10 });
            db.Master1Set.Add(new Master1Entity { Code = 100, MasterType = 2, Name = "A", ParentGroupCode = 10 });
            db.Master1Set.Add(new Master1Entity { Code = 101, MasterType = 2, Name = "B", ParentGroupCode = 11 });
            db.Master1Set.Add(new Master1Entity { Code = 102, MasterType = 2, Name = "C", ParentGroupCode = 12 });
            var repo = new UserRepository(db);

            Assert.Equal(new[] { 100, 101 }, repo.getMasterCodesUnderGroup(10, 2, false, 1).OrderBy(c => c));
            int parent = 0;
            Assert.True(repo.ifGroup(11, ref parent));
            Assert.Equal(10, parent);
            Assert.False(repo.ifGroup(100, ref parent));
        }

        [Fact]
        public void MobileUsers_SaveRenameWithSettings_DeleteDropsSettings()
        {
            var db = new InMemoryMasterDbContext();
            var repo = new UserRepository(db);
            Assert.True(repo.saveMobileUser(null, "ravi", "p1", 1, "{\"a\":1}", out string err));
            Assert.True(repo.saveMobileUser(null, "Amit", "p2", 0, null, out err));
            Assert.False(repo.saveMobileUser("amit", " RAVI ", "p2", 0, null, out err));
            Assert.True(repo.saveMobileUser("ravi", "Ravi K", "p3", 1, "{\"a\":2}", out err));

            Assert.Equal(new[] { "Amit", "Ravi K" }, repo.getMobileUsers().Select(u => u.UserName).ToArray());
            Assert.True(repo.getMobileUser("ravi k", out string pwd, out int type, out string json));
            Assert.Equal("p3", pwd);
            Assert.Equal(1, type);
            Assert.Equal("{\"a\":2}", json);
            Assert.True(repo.deleteMobileUser("Ravi K", out err));
            Assert.False(repo.getMobileUser("Ravi K", out pwd, out type, out json));
            Assert.Empty(db.ConfigSet.Where(c => c.RecType == UserRepository.RECTYPE_MOBILE_USER_SETTINGS));
        }
    }
}
