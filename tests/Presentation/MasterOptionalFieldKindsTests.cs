// An optional field picked from its own master on the account, item, material centre and cost centre pages (each passes
// its master type, 2, 6, 11 or 4, to OptionalFieldsViewModel.getMastOFInfo): the page gives the field its master type and list
// record type (setMasterTypeForPureMaster; the popup itself does not load under Mono); the master F3 creates with them
// (ShortMasterService, as FrmShortMaster) is in the box's list (HELP1 of that record type) and passes the check at Save.
using System.Reflection;
using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Services;
using Infrastructure.Initializer;
using Presentation.ViewModels;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class MasterOptionalFieldKindsTests
    {
        [Fact]
        public void AMasterCreatedForAMastersOptionalFieldIsListedInThatFieldsBox()
        {
            var db = new InMemoryMasterDbContext();
            InfrastructureInitializer.RegisterRepositories(db);
            var map = typeof(OptionalFieldsViewModel).GetMethod("setMasterTypeForPureMaster", BindingFlags.NonPublic | BindingFlags.Static);
            foreach (int page in new[] { MasterConstants.ACC_MAST, MasterConstants.ITEM_MAST, MasterConstants.MC_MAST, MasterConstants.CC_MAST })
            {
                var cell = new FieldCell();
                map.Invoke(null, new object[] { cell, page, 2 });
                string name = "Field2 of " + page, err = "";
                Assert.True(new ShortMasterService().createShortMaster(new ShortMasterDTO { Name = name, MasterType = (short)cell.masterType, RecType = cell.recType }, ref err), err);
                Assert.Contains(db.Help1Set, h => h.RecordType == cell.recType && h.MasterSeries == 0 && h.Status == 0 && h.NameAlias == name);
                Assert.True(MasterHelper.MasterNameExist(name, cell.masterType, false));
            }
        }
    }
}
