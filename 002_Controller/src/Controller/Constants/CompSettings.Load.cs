using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml.Linq;

namespace Controller.Constants
{
    public static partial class CompSettings
    {
        /// <summary>
        /// Whether each configured image folder exists, keyed by the setting's name; rebuilt by
        /// refreshImageFolderExistCache after the folders change.
        /// </summary>
        private static readonly Dictionary<string, bool> imageFolderExists = new Dictionary<string, bool>();

        /// <summary>
        /// Loads the settings from their XML form: one child element of the root per setting,
        /// named as the CompSettings field (e.g. &lt;QtyDecimal&gt;2&lt;/QtyDecimal&gt;). Booleans
        /// accept true/false, 1/0 and Y/N; dates are yyyy-MM-dd (or any invariant form); numbers
        /// use the invariant culture. Elements that match no field are skipped; a value that
        /// cannot be converted throws, so a corrupt cache is noticed. BegDate is the start of the
        /// open year (CurFY).
        /// </summary>
        public static void loadConfiguration(string xml)
        {
            XElement root = XElement.Parse(xml);
            foreach (XElement e in root.Elements())
            {
                FieldInfo f = typeof(CompSettings).GetField(e.Name.LocalName, BindingFlags.Public | BindingFlags.Static);
                if (f == null || f.IsLiteral || f.IsInitOnly) continue;
                f.SetValue(null, convert(e.Value, f.FieldType));
            }
            // The open year begins on its CurFY; tax rates show with 2 decimals unless others are kept.
            BegDate = CurFY;
            if (TaxRateDecimal == 0) TaxRateDecimal = 2;
            refreshImageFolderExistCache();
        }

        /// <summary>An array or list setting, kept as JSON.</summary>
        public static bool isListSetting(Type type) => type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static object convert(string text, Type type)
        {
            string s = (text ?? string.Empty).Trim();
            if (type == typeof(string)) return text ?? string.Empty;
            if (isListSetting(type)) return s.Length == 0 ? null : Newtonsoft.Json.JsonConvert.DeserializeObject(s, type);
            if (type == typeof(bool))
                return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("Y", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime))
            {
                if (s.Length == 0) return DateTime.MinValue;
                DateTime d;
                return DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
                    ? d : DateTime.Parse(s, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum) return System.Enum.Parse(type, s);
            if (s.Length == 0) return Activator.CreateInstance(type);
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Rechecks which configured image folders exist.
        /// </summary>
        public static void refreshImageFolderExistCache()
        {
            var folders = new Dictionary<string, string>
            {
                { "AccImageDir", AccImageDir },
                { "AccMastImageFolderPath", AccMastImageFolderPath },
                { "ItemMastImageFolderPath", ItemMastImageFolderPath },
                { "SerialNoImagePath", SerialNoImagePath },
                { "SignImageFolderPath", SignImageFolderPath }
            };
            lock (imageFolderExists)
            {
                imageFolderExists.Clear();
                foreach (KeyValuePair<string, string> kv in folders)
                    imageFolderExists[kv.Key] = !string.IsNullOrWhiteSpace(kv.Value) && Directory.Exists(kv.Value);
            }
        }

        /// <summary>
        /// The open company's name as its settings hold it, else the name it was opened under.
        /// </summary>
        public static string compName()
        {
            return string.IsNullOrWhiteSpace(CompanyName) ? GlobalVars.compName : CompanyName;
        }
    }
}
