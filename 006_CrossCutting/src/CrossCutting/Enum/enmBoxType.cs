// Box-type names the screens assign to their entry boxes (QuaraNex.BoxType, an int code: 0 plain text,
// 1 number, 2 date, 4 list - the codes QuaraNex.ValidateKey switches on).
namespace CrossCutting.Enum
{
    public static class enmBoxType
    {
        public const int Text = 0;
        public const int Number = 1;
        public const int Date = 2;
        public const int List = 4;
    }
}
