/*
 * Defines the printer categories and label languages a printer can be put into, the result type,
 * and the constant weights, thresholds and keyword tables used for that classification. Each
 * language clue pairs a regex pattern string with one language. Results are cached in a
 * ConcurrentDictionary keyed by string, so concurrent callers can read and add entries without
 * their own locking.
 */
using System.Collections.Concurrent;

namespace Controller.Printing.Barcode_Printing.Services
{
    public static partial class PrinterClassifier
    {


        /// <summary>
        /// Three possible outcomes. Unsure is a separate value, so a printer does not have to be
        /// forced into Thermal or Office.
        /// </summary>
        public enum PrinterCategory
        {
            Thermal,
            Office,
            Unsure
        }

        /// <summary>
        /// ClassificationResult holds this as nullable, so a result can carry no suggested language
        /// at all.
        /// </summary>
        public enum LabelLanguage
        {
            TSPL,
            ZPL,
            EPL,
            DPL
        }


        // Static cache for printer classification results
        private static readonly ConcurrentDictionary<string, ClassificationResult> ClassificationCache = new ConcurrentDictionary<string, ClassificationResult>();


        // Define language clues: (regex pattern, language), case-insensitive
        private static readonly (string Pattern, LabelLanguage Language)[] LanguageClues = new (string Pattern, LabelLanguage Language)[]

        {


            (@"zpl",  LabelLanguage.ZPL),           // ZPL brand name

            (@"epl",  LabelLanguage.EPL),           // EPL legacy references

            (@"dpl",  LabelLanguage.DPL),           // Datamax DPL

            (@"tspl", LabelLanguage.TSPL)           // TSPL, including GX430t clone
        };

        /// <summary>
        /// All entries are lower case. The language clues are described as case-insensitive, but
        /// nothing in this list sets how these words are matched.
        /// </summary>
        private static readonly string[] OfficeKeywords = new string[] { "pdf", "xps", "fax", "document", "image", "office" };
        /// <summary>
        /// It is static readonly with no initialiser, so it stays null unless a static constructor
        /// of this class assigns it.
        /// </summary>
        private static readonly string[] ModelKeywords;
        /// <summary>
        /// Bonus weights: a keyword is worth 50, a language or size match 40 each, and a model or
        /// hint match 15 each.
        /// </summary>
        private const int KeywordScore = 50;
        private const int LanguageScore = 40;
        private const int SizeScore = 40;
        private const int ModelScore = 15;
        private const int HintScore = 15;
        private const int OfficePenalty = 20;
        private const int VirtualPenalty = 20;
        /// <summary>
        /// ThermalThreshold equals KeywordScore (50). LanguageScore and SizeScore (40) are each
        /// below it, and either of them plus ModelScore (15) reaches 55.
        /// </summary>
        private const int ThermalThreshold = 50;
        /// <summary>
        /// OfficeThreshold (20) is the same size as OfficePenalty and VirtualPenalty.
        /// </summary>
        private const int OfficeThreshold = 20;

        public class ClassificationResult
        {
            public PrinterCategory Category { get; set; }
            public int ThermalScore { get; set; }          // Score for thermal label printing
            public int LanguageConfidence { get; set; }    // How confident we are about the language
            public LabelLanguage? SuggestedLanguage { get; set; }       // TSPL / ZPL / etc.
            public string SuggestedDefaultWidth { get; set; } // A “preferred” size, e.g. “4x6”, “4x2” etc.
        }


        /// <summary>
        /// Word lengths from 6 through 10.
        /// </summary>
        private static readonly int[] WordsLengthArray = { 6, 7, 8, 9, 10 };
        /// <summary>
        /// Doubles, so the comparisons against these limits are done in floating point.
        /// </summary>
        private const double MinimumCorrelationRatioToPass = 4d;
        private const double MaxLevenshteinDistanceForScoreBonus = 8d;
        private static readonly string[] ExcludedKeywords = { "pdfcreator", "microsoft", "inch" };
        /// <summary>
        /// A lower-case list of brand and device words, kept separate from ExcludedKeywords.
        /// </summary>
        private static readonly string[] LogoPrinterKeyWords = { "label", "barcode", "godex", "coonboom", "pantum", "blackcopper", "argox", "gprinter", "xprinter", "bixolon", "zebra", "honeywell", "intermec", "datamax", "rongta", "tvs", "citizen", "sewoo", "toshiba", "tsc", "postek", "sato" };



    }
}
