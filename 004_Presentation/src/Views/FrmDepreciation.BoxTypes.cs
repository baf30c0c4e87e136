// Box-type names this screen assigns to QuaraNex.BoxType (an int code: 0 plain text, 1 number,
// 2 date, 4 list, 5 master browse - the codes QuaraNex.ValidateKey switches on).
namespace Presentation.Views
{
    public partial class FrmDepreciation
    {
        private static class VBControlType
        {
            public const int AmountBox = 1;
        }
    }
}
