// Names this screen uses for its entry boxes: BusyBox is the QuaraNex.BoxType
// code (0 plain text, 1 number, 2 date, 4 list, 5 master browse - the codes QuaraNex.ValidateKey
// switches on); the transporter is browsed among the account masters.
namespace Presentation.Views
{
    public partial class frmGetTransportDet
    {
        private enum BusyBox
        {
            EditBox = 0,
            NumericBox = 1,
            Date = 2,
            BrowseList = 4,
            BrowseMaster = 5
        }

        private enum MasterType
        {
            BooksAccount = Controller.Constants.MasterConstants.ACC_MAST
        }
    }
}
