// Default menu rights: the side bar's menu-rights tree (MenuService.GenerateMenuRightsJson) becomes one permission row
// per node (UserService.convertJsonToUserMenuPermissionList), which MainWindowViewModel.setupUserMenu maps to the
// session's menu permissions.
using System.Linq;
using Controller.Authorization;
using Controller.Authorization.AuthServices;
using Domain.Enums;
using Xunit;

namespace Tests.Presentation
{
    public class DefaultMenuRightsTests
    {
        private const string Tree = @"[
          { ""title"": ""Vouchers"", ""checked"": true, ""nodeCode"": ""M02"", ""children"": [
              { ""title"": ""Sales"", ""checked"": true, ""nodeCode"": ""M02-01"", ""recordType"": 2, ""entitytype"": 9, ""children"": [
                  { ""title"": ""Add"", ""checked"": true, ""nodeCode"": ""M02-01-01"" },
                  { ""title"": ""Delete"", ""checked"": false, ""nodeCode"": ""M02-01-05"" } ] } ] } ]";

        [Fact]
        public void TreeIsFlattenedParentsFirst_ActionNodesTakeTheirGroupsEntity()
        {
            var rows = new UserService(null).convertJsonToUserMenuPermissionList(Tree, 1);

            Assert.Equal(new[] { "M02", "M02-01", "M02-01-01", "M02-01-05" }, rows.Select(r => r.nodeCode));
            Assert.Equal(new[] { 1, 2, 3, 4 }, rows.Select(r => r.orderOfEntity));
            var delete = rows[3];
            Assert.Equal("M02-01", delete.parentNodeCode);
            Assert.Equal((EntityType)2, delete.recordType);
            Assert.Equal(9, delete.entityType);
            Assert.False(delete.isAllowed);
            Assert.Equal((EntityType)0, rows[0].recordType);

            var entities = UserEntityMapper.UserMenuPermissionMapper.toEntitites(rows);
            Assert.Equal("M02-01-05", entities[3].nodeCode);
            Assert.False(entities[3].isEnabled);
            Assert.True(entities[2].isEnabled);
        }

        [Fact]
        public void NoTreeWrittenYet_GivesNoRows()
        {
            Assert.Empty(new UserService(null).convertJsonToUserMenuPermissionList("", 1));
        }
    }
}
