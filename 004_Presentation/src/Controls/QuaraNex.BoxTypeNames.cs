// The box-type names the screens assign to QuaraNex.BoxType. BoxType is the
// int code QuaraNex.ValidateKey switches on (see CConstants.quaraNexBoxType): 0 plain text, 1 number,
// 2 date, 3 choice, 4 list, 5 master browse, 6 yes/no, 7 D/C, 8 date with day, 9 time. Each name
// below stands for the code its meaning gives (text-like names 0, number-like 1, date-like 2,
// list/lookup/drop-down names 4, master-browse names 5).
namespace Presentation.Controls
{
    public partial class QuaraNex
    {
        public const int allTypeText = 0;
        public const int decimalTypeText = 1;

        public static class BoxTypes
        {
            public const int Str = 0, STR = 0, Text = 0, TextBox = 0, Plain_Text = 0, Simple = 0, All = 0, Long = 0;
            public const int VeryVeryShort = 1, PosWhole = 1, PositiveNumber = 1, Num = 1, Integer = 1, DigitsTxtBox = 1, Numerical_Box = 1;
            public const int Date = 2;
            public const int LookUpBox = 4, Suggestion_List = 4, LISTBOX = 4, Picklist = 4, Comb_Box = 4;
            public const int Browse = 5;
        }

        public static class eBoxType
        {
            public const int Text = 0, NameBox = 0, AllChars = 0;
            public const int Int = 1;
            public const int Date = 2, DatePicker = 2;
            public const int List = 4, Search = 4;
        }

        public static class AllowedCharacter
        {
            public const int Alphabets = 0;
            public const int Numerals = 1;
            public const int List = 4;
        }

        public static class odrTypes
        {
            public const int Text = 0, Num = 1, Date = 2, List = 4;
        }

        public static class InputBoxType
        {
            public const int TextBox = 0, Text = 0, Numeric = 1, Date = 2, ListBox = 4, Masters = 5;
        }

        public static class BrowserType
        {
            public const int List = 4, CBrowse = 5;
        }

        public static class QuaraNexType
        {
            public const int dropdown = 4;
        }

        public static class Types
        {
            public const int Text = 0, txtbox = 0, Alphanum = 0, Numeric = 1, Date = 2, Autocomplete = 4;
        }

        public static class TextBoxType
        {
            public const int Normal = 0, AlphaNumericSpace = 0, NumericWithDot = 1, ComboBox = 4;
        }

        public static class BoxTypeEnum
        {
            public const int Amount = 1, List = 4, Dropdown = 4, List_Searchable = 4;
        }

        public static class e_BoxType
        {
            public const int STRING = 0, StringCaps = 0, Numeric = 1, Date = 2;
        }

        public static class TextBoxTypes
        {
            public const int Text = 0, Language = 0, Numeric = 1, DateControl = 2;
        }

        public static class boxTypes
        {
            public const int Normalinput = 0, Dateinput = 2, Listinput = 4, Browse = 5;
        }

        public static class NumType
        {
            public const int Alpha = 0, Numeric = 1, List = 4;
        }

        /// <summary>Display boxes (read-only text, a path, a menu caption): plain text.</summary>
        public static class QuaraNexBoxTypes
        {
            public const int BLACKBOX = 0;
        }

        public static class BusyBoxTypes
        {
            public const int MenuText = 0, BrowsePath = 0;
        }

        public static class QuaraNexBoxType
        {
            public const int Chars = 0, List = 4, Masters = 5;
        }
    }

    /// <summary>Box types some screens name at namespace level: number 1, list 4 (Strings: each box given it has a pick list).</summary>
    public static class BoxType
    {
        public const int Strings = 4, Double = 1;
    }

    /// <summary>The balance-sheet options' box types: characters 0, integer 1, date 2, X (a box with a pick list) 4.</summary>
    public static class BoxTypeCtrl
    {
        public const int CharC = 0, CharI = 1, CharDT = 2, CharX = 4;
    }

    public static class BusyBoxType
    {
        public const int CONTROLLED_LIST = 4;
    }
}
