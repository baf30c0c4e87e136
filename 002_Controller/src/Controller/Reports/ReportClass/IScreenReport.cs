/*
 * Defines the contract every screen report class follows and a factory that finds those classes by
 * name. The factory scans this assembly by reflection once and maps each concrete IScreenReport
 * with a parameterless constructor to a creator. Each call to the factory then returns a new
 * instance. A caller passes options to init, reads the layout, and feeds each record to
 * getSRRepData. ReportColumnInfo carries one column's header, source, type, width and totals flag,
 * all fixed at construction. SpecialEffectsConstants numbers the row styles a report row can
 * carry.
 */
using Controller.DTOs;
using Controller.Reports.ReportClass;
using System;
using System.Collections.Generic;

namespace Controller.Reports.ReportClass
{
    public class ReportColumnInfo
    {
        private string m_Header;
        private string m_SourceColumn;
        private Type m_SourceType;
        private int m_PrintWidth;
        private bool m_PrintTotals;

        public ReportColumnInfo(string header, string sourceColumn, Type sourceType, int printWidth, bool printTotals)
        {
            m_Header = header;
            m_SourceColumn = sourceColumn;
            m_SourceType = sourceType;
            m_PrintWidth = printWidth;
            m_PrintTotals = printTotals;
        }

        public string Header { get { return m_Header; } }
        public string SourceColumn { get { return m_SourceColumn; } }
        public Type SourceType { get { return m_SourceType; } }
        public int PrintWidth { get { return m_PrintWidth; } }
        public bool PrintTotals { get { return m_PrintTotals; } }
    }
    /// <summary>
    /// In the report classes shown, init resets per-run state and drops the cached layout, and
    /// getFieldsInfo and getColumns then rebuild it. getSRRepData runs once per record, and a null
    /// result skips that record.
    /// </summary>
    public interface IScreenReport
    {
        RepOptionsDTO RepOpt { get; set; }
        List<SRFieldInfoDTO> FieldsInfo { get; }
        void init(RepOptionsDTO p_RepOpt);
        bool generateReport();
        List<SRFieldInfoDTO> getFieldsInfo();
        SRRepDataDTO getSRRepData(Object recordset);
        List<ReportColumnInfo> getColumns();
    }
    public static class ScreenReportFactory
    {
        static Dictionary<string, Func<IScreenReport>> map;
        /// <summary>
        /// The same constructors keyed by the class name without underscores, for the names the
        /// screens spell with them in other places (CSR_BillsRecPay_FIFO for CSR_BillsRecPayFIFO).
        /// </summary>
        static Dictionary<string, Func<IScreenReport>> looseMap;
        /// <summary>
        /// Names the screens open some reports by (the engine's report names, or misspelt) and the
        /// class that lays out each.
        /// </summary>
        static readonly Dictionary<string, string> aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "CSR_Brockerage", "CSR_Brokerage" }, { "CSR_BrockerageSum", "CSR_BrokerageSum" },
            { "CSR_GSTR1A", "CSR_GST_RFD_S01A" }, { "CSR_GSTRefund_S04", "CSR_GST_RFD_S04" },
            { "CSR_GSTRefund_S05", "CSR_GST_RFD_S05" }, { "CSR_GSTRefund_S05B", "CSR_GST_RFD_S05B" },
            { "CSR_GST_R1_wefAug2020", "CSR_GSTR1" },
        };
        static bool m_init = false;
        private static readonly object _initLock = new object();

        /// <summary>
        /// A fresh report for the given class name (RepOptionsDTO.CsrName), or null when no report
        /// of that name is built.
        /// </summary>
        public static IScreenReport Create(string csrName)
        {
            // The unlocked test skips the lock once the maps exist. The test repeated inside the
            // lock stops two first callers from both building them.
            if (!m_init)
            {
                lock (_initLock)
                {
                    if (!m_init)
                    {
                        map = new Dictionary<string, Func<IScreenReport>>(StringComparer.OrdinalIgnoreCase);
                        looseMap = new Dictionary<string, Func<IScreenReport>>(StringComparer.OrdinalIgnoreCase);
                        Type[] types;
                        // GetTypes throws when some types fail to load, but the exception's Types
                        // still holds the loaded ones, with nulls for the rest; hence the null
                        // check below.
                        try { types = typeof(IScreenReport).Assembly.GetTypes(); }
                        catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                        foreach (Type t in types)
                        {
                            if (t == null) continue;
                            if (t.IsClass && !t.IsAbstract && typeof(IScreenReport).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
                            {
                                Type rt = t;
                                // Each name maps to a creator that makes a new instance per call,
                                // so report state never carries across runs. The loose key drops
                                // underscores, and if two names collapse to one key, the type met
                                // later replaces the earlier one.
                                map[rt.Name] = () => (IScreenReport)Activator.CreateInstance(rt);
                                looseMap[rt.Name.Replace("_", "")] = map[rt.Name];
                            }
                        }
                        m_init = true;
                    }
                }
            }
            Func<IScreenReport> ctor;
            if (csrName == null) return null;
            string real;
            if (aliases.TryGetValue(csrName, out real)) csrName = real;
            // Lookup order is alias, then exact name, then the name without underscores, all
            // ignoring case. For example, csr_gst_r1_wefaug2020 becomes CSR_GSTR1 through the
            // aliases. A name matching none of these gives null.
            return map.TryGetValue(csrName, out ctor) || looseMap.TryGetValue(csrName.Replace("_", ""), out ctor) ? ctor() : null;
        }
    }
    public static class SpecialEffectsConstants
    {
        /// <summary>
        /// These are row style codes passed with a row. In the classes shown, 1 marks rows meant to
        /// stand out, such as mismatches, groups and short deductions, and 3 marks an opening line.
        /// </summary>
        public const int SPECIAL_EFFECTS_SUB_DETAILS = 1;
        public const int SPECIAL_EFFECTS_TOTALS = 2;
        public const int SPECIAL_EFFECTS_STATIC_DETAILS = 3;
        public const int SPECIAL_EFFECTS_PROPOTIONAL_FONT = 4;
        public const int SPECIAL_EFFECTS_PROPOTIONAL_FONT_ITALIC = 5;
        public const int SPECIAL_EFFECTS_PROPOTIONAL_FONT_TOTALS = 6;
        public const int SPECIAL_EFFECTS_HEADING = 7;
        public const int SPECIAL_EFFECTS_USER_DEFINED_COLUMN = 8;
        public const int SPECIAL_EFFECTS_SUB_DETAILS_1 = 9;
        public const int SPECIAL_EFFECTS_HEADING_1 = 10;
        public const int SPECIAL_EFFECTS_HEADING_FOR_GSTSUMMARY = 11;
        public const int SPECIAL_EFFECTS_SUB_DETAILS_1_BOLD = 12;
        public const int SPECIAL_EFFECTS_HEADING_2 = 13;
        public const int SPECIAL_EFFECTS_BLACK_COLOR = 14;
    }
}
