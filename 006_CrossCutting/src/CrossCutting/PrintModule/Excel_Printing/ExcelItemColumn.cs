using System.Collections.Generic;

namespace CrossCutting.PrintModule.Excel_Printing
{
    /// <summary>
    /// ستون چاپ آیتم (Period/Code/Description) که می تواند ثابت یا متغیر باشد.
    ///   Tag != null  → متغیر: #CDAT , #NODATU , #NO , #ART , #BEZEI
    ///                  (Literal در این حالت می تواند suffix جهت: " > ", " < ", ...)
    ///   Tag == null  → ثابت: مقدار Literal همان جا نوشته می شود
    /// باند ALL در هر یک از سه کلید (PERIOD / CODE / DESCRIPTION)
    /// از Look table می آید (به ترتیب CHARSTART تعریف شده در تمپلیت).
    /// </summary>
    public class ExcelItemColumn
    {
        /// <summary>
        /// Null is the only marker for a static column; an empty string still counts as a variable
        /// tag.
        /// </summary>
        public string Tag { get; set; }            // null => ثابت
        public string Literal { get; set; }        // ثابت: متن نمایشی کامل ("-"/":"/"")
                                                   // متغیر: suffix جهت (" > " یا " < ")
        public string Caption { get; set; }        // عنوان ستون در شبکه
        /// <summary>
        /// Zero means the band computes the width from the Look table.
        /// </summary>
        public int Width { get; set; }             // پهنای back-compat (۰ یعنی BAND محاسبه کند)
        public char Align { get; set; }            // 'L' / 'C'
        /// <summary>
        /// CharStart also decides the order of the ALL band columns, following the template's
        /// CHARSTART sequence.
        /// </summary>
        public int CharStart { get; set; }         // CHARSTART از Look
        public int CharEnd { get; set; }           // CHAREND از Look
        public List<string> AppendParts { get; set; }   // برای Tag="N": PREITEM..POSTITEM بدون LENGTH

        public bool IsStatic { get { return Tag == null; } }
    }
}
