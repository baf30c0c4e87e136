// QuaraNex's box types by name: the same codes QuaraNex.ValidateKey switches on
// (1 BT_NUM, 2 BT_DATE, 3 BT_CHOICE, 4 BT_LIST, 5 BT_BROWSE1, 6 BT_YESNO, 7 BT_CAPITALDEP (D/C),
// 8 WITH_DATE, 9 WITH_TIME; 0 is plain text).
namespace Presentation.Controls
{
    public static class CConstants
    {
        public enum quaraNexBoxType
        {
            BoxFormatTypeNumber = 1,
            BoxDate = 2,
            BoxChoice = 3,
            BoxList = 4,
            BoxBrowse = 5,
            BoxBool = 6,
            BoxCreditDebit = 7,
            BoxShortDate = 8,
            BoxFormatTypeTime = 9
        }
    }
}
