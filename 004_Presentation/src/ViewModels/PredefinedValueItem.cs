/*
 * Holds one predefined choice: a value, an optional alias and a conversion factor kept as text.
 * ToString returns the display text.
 */
namespace Presentation.ViewModels
{
    public class PredefinedValueItem
    {
        public string Value { get; set; }
        public string Alias { get; set; }
        public string ConFactor { get; set; }
        public string DisplayText
        {
            get
            {
                // A blank or whitespace alias shows just the value. Value "A" with alias "B" gives
                // "A (B)".
                return string.IsNullOrWhiteSpace(Alias)
                    ? Value
                    : $"{Value} ({Alias})";
            }
        }

        public PredefinedValueItem()
        {
        }

        public PredefinedValueItem(string value, string alias, string conFactor="0")
        {
            Value = value;
            Alias = alias;
            ConFactor = conFactor;
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }
}
