// An account's optional field picked from its own master (the account page's OptionalFields popup, getMastOFInfo): the
// page gives field n master type OF1_ACC_MAST + n-1 and list record type H1_OF1_ACCMAST + n-1 (setMasterTypeForPureMaster,
// as MasterFormHelper.getOFRecType pairs them); its view model does not load under Mono, so the master F3 creates
// (ShortMasterService) and its row in the box's list (CBrHelp1 of that record type: HELP1) are followed.
using Controller.Constants;
using Controller.DTOs;
using Controller.Services;
using Infrastructure.Initializer;
using Tests.Infrastructure;
using Xunit;

namespace Tests.Presentation
{
    [Collection("ContextFactory")]
    public class MasterOptionalFieldsPageTests
    {
        [Fact]
        public void AMasterCreatedForAnAccountsOptionalFieldIsListedUnderTheFieldsRecordType()
        {
            var db = new InMemoryMasterDbContext();
            InfrastructureInitializer.RegisterRepositories(db);
            int mastType = MasterConstants.OF1_ACC_MAST + 1, recType = MasterConstants.H1_OF1_ACCMAST + 1;
            string err = "";
            Assert.True(new ShortMasterService().createShortMaster(new ShortMasterDTO { Name = "North", MasterType = (short)mastType, RecType = recType }, ref err), err);
            Assert.Contains(db.Help1Set, h => h.RecordType == recType && h.MasterSeries == 0 && h.Status == 0 && h.NameAlias == "North");
        }
    }
}
