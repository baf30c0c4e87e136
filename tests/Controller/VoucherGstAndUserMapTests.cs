using Controller.Authorization.UserDTOs;
using Controller.Constants;
using Controller.Helpers;
using Xunit;

namespace Tests.Controller
{
    [Collection("Controller.ServiceRegistry")]
    public class VoucherGstAndUserMapTests
    {
        /// <summary>A party in the company's state (or with no state) is Local, any other state Central.</summary>
        [Fact]
        public void StateLocType_LocalOnlyForTheCompanyState()
        {
            int old = CompSettings.State;
            try
            {
                CompSettings.State = 27;
                Assert.Equal((int)LocType.Local, MasterHelper.GetStateLocType(27));
                Assert.Equal((int)LocType.Local, MasterHelper.GetStateLocType(0));
                Assert.Equal((int)LocType.Central, MasterHelper.GetStateLocType(9));
            }
            finally { CompSettings.State = old; }
        }

        /// <summary>Copying rights from another user keeps its other permissions but takes this form's mandatory fields.</summary>
        [Fact]
        public void CopiedGeneralPermissions_TakeTheFormsMandatoryFields()
        {
            var copied = new UserGeneralPermissionsDTO { allowExport = true, branchName = "HO", specifyBranch = true };
            var form = new MandatoryUserPermissionsDTO { branchName = "Pune", specifyBranch = true, specifyExecutive = true, executiveName = "Asha" };

            var result = UserGeneralPermissionMapper.mapToCompleteDTO(form, copied);
            Assert.True(result.allowExport);
            Assert.Equal("Pune", result.branchName);
            Assert.True(result.specifyExecutive);
            Assert.Equal("Asha", result.executiveName);
            Assert.Same(copied, UserGeneralPermissionMapper.mapToCompleteDTO(null, copied));
        }
    }
}
