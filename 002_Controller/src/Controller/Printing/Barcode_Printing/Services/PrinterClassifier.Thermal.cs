using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Controller.Printing.Barcode_Printing.Services
{
    public static partial class PrinterClassifier
    {
        /// <summary>
        /// Classifies a printer by its name (cached per name): label-printer brand words add
        /// KeywordScore, a command-language clue LanguageScore, a label size such as "4x6" SizeScore;
        /// office or virtual-printer words take OfficePenalty off. Excluded names are Office.
        /// </summary>
        public static ClassificationResult classify(string printerName)
        {
            string name = (printerName ?? string.Empty).Trim();
            return ClassificationCache.GetOrAdd(name.ToLowerInvariant(), n =>
            {
                var result = new ClassificationResult();
                if (n.Length == 0 || ExcludedKeywords.Any(k => n.Contains(k)))
                {
                    result.Category = PrinterCategory.Office;
                    return result;
                }
                int score = 0;
                if (LogoPrinterKeyWords.Any(k => Regex.IsMatch(n, @"\b" + Regex.Escape(k))))
                    score += KeywordScore;
                foreach (var clue in LanguageClues)
                {
                    if (Regex.IsMatch(n, clue.Pattern, RegexOptions.IgnoreCase))
                    {
                        score += LanguageScore;
                        result.SuggestedLanguage = clue.Language;
                        result.LanguageConfidence = LanguageScore;
                        break;
                    }
                }
                Match size = Regex.Match(n, @"\b(\d)\s*x\s*(\d)\b");
                if (size.Success)
                {
                    score += SizeScore;
                    result.SuggestedDefaultWidth = size.Groups[1].Value + "x" + size.Groups[2].Value;
                }
                if (OfficeKeywords.Any(k => n.Contains(k)))
                    score -= OfficePenalty;
                result.ThermalScore = score;
                result.Category = score >= ThermalThreshold ? PrinterCategory.Thermal
                    : score <= OfficeThreshold ? PrinterCategory.Office : PrinterCategory.Unsure;
                return result;
            });
        }

        /// <summary>
        /// True when the printer's name classifies it as a thermal label printer.
        /// </summary>
        public static bool isThermalLabelPrinter(string printerName)
            => classify(printerName).Category == PrinterCategory.Thermal;
    }
}
