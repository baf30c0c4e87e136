using System;
using System.Globalization;
using System.Linq;

namespace Controller.Helpers
{
    // Compound discount / markup text: stages joined by '+' ("10+5"); a structure of different natures
    // marks each stage with its two-letter basis notation ("10PP+50AB", see the stock parameter screen).
    public static partial class CommonFnc
    {
        /// <summary>True when a stage of the compound text carries a basis notation (letters after its value).</summary>
        public static bool CheckIfCompoundDiscDiffNature(string compoundDisc)
            => !string.IsNullOrEmpty(compoundDisc) && compoundDisc.Split('+').Any(stage => stage.Trim().Any(char.IsLetter));

        /// <summary>The compound text with the basis notation of each stage dropped ("10PP+50AB" gives "10+50").</summary>
        public static string GetCompoundDiscStrWithoutNotation(string compoundDisc)
        {
            if (string.IsNullOrEmpty(compoundDisc)) return compoundDisc;
            return string.Join("+", compoundDisc.Split('+').Select(stage => new string(stage.Where(c => !char.IsLetter(c)).ToArray()).Trim()));
        }

        /// <summary>
        /// One simple value for a compound text whose stages share one nature: amounts (discBasis 0) add up;
        /// percentages apply one after the other, for a discount (discType 1) 10+5 gives 14.5, for a markup
        /// 10+5 gives 15.5. discPercentBasis (what the percentage is of) does not change the combined rate.
        /// </summary>
        public static double GetSimpleDiscFromCompoundDiscWithSameNature(int discType, string compoundDisc, int discBasis, int discPercentBasis = 0)
        {
            string bare = GetCompoundDiscStrWithoutNotation(compoundDisc);
            if (string.IsNullOrWhiteSpace(bare)) return 0;
            var stages = bare.Split('+').Select(Text2Dbl).ToList();
            if (discBasis == 0) return stages.Sum();
            double factor = 1;
            foreach (double pct in stages)
                factor *= discType == 1 ? 1 - pct / 100 : 1 + pct / 100;
            return Math.Round(discType == 1 ? (1 - factor) * 100 : (factor - 1) * 100, 6);
        }

        /// <summary>True when every '+'-separated stage (notation dropped) is a number; else errMsg says which is not.</summary>
        public static bool ValidateCompoundDiscount(string compDisc, ref string errMsg)
        {
            if (string.IsNullOrWhiteSpace(compDisc)) return true;
            string[] stages = GetCompoundDiscStrWithoutNotation(compDisc).Split('+');
            for (int i = 0; i < stages.Length; i++)
            {
                if (!double.TryParse(stages[i], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    errMsg = "Invalid Compound Discount / Markup (stage " + (i + 1) + ")";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A bill sundry amount rounded by the sundry's round-off type: 1 up to, 2 down to, 3 to the nearest
        /// multiple of nearestVal (1 when not given); 0 or any other type leaves the amount as it is.
        /// </summary>
        public static double GetRoundedOffBSAmt(double amt, int roundOffType, double nearestVal)
        {
            double step = nearestVal > 0 ? nearestVal : 1;
            switch (roundOffType)
            {
                case 1: return Math.Ceiling(Math.Round(amt / step, 9)) * step;
                case 2: return Math.Floor(Math.Round(amt / step, 9)) * step;
                case 3: return Math.Round(amt / step, MidpointRounding.AwayFromZero) * step;
                default: return amt;
            }
        }
    }
}
