// Box-type names this screen assigns to QuaraNex.BoxType (an int code: 0 plain text, 1 number,
// 2 date, 4 list, 5 master browse - the codes QuaraNex.ValidateKey switches on).
namespace Presentation.Views
{
    public partial class frmEInvEWBCred
    {
        private static class BoxTypeEnum
        {
            public const int TEXTBOXFIELD = 0, LISTBOXFIELD = 4;
        }
    }
}
