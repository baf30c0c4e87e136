/*
 * Turns audit log entries into UTF-8 CSV bytes: a fixed header row, then one row per entry with
 * five fields, each quoted by Escape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Domain.Logs;

namespace Infrastructure.Storage
{
    public class AuditLogsExporter
    {
        public byte[] ExportCsv(IEnumerable<AuditLog> entries)
        {
            var sb = new StringBuilder();
            sb.AppendLine("PerformedAt,PerformedBy,Action,TargetType,TargetKey");
            // A null sequence yields a header-only file.
            foreach (var e in entries ?? new List<AuditLog>())
            {
                // Null fields become DateTime.MinValue or empty strings, so each row keeps five
                // columns.
                sb.AppendLine(string.Join(",",
                    Escape((e.PerformedAt ?? DateTime.MinValue).ToString("o", CultureInfo.InvariantCulture)),
                    Escape(e.PerformedBy ?? string.Empty),
                    Escape(e.Action ?? string.Empty),
                    Escape(e.TargetType ?? string.Empty),
                    Escape(e.TargetKey ?? string.Empty)));
            }
            return Encoding.UTF8.GetBytes(sb.ToString());
        }

        private static string Escape(string s)
        {
            if (s == null) return "\"\"";
            // Doubling quotes keeps embedded commas and quotes intact: a"b becomes "a""b".
            var t = s.Replace("\"", "\"\"");
            return "\"" + t + "\"";
        }
    }
}
