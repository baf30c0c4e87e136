using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;
using Controller.Constants;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// Reads the company configuration stored in the company database into CompanyConfig.
        /// It is always read from the database, whatever the flag.
        /// </summary>
        public void loadCompanyConfig(bool fromDatabase = true)
        {
            loadCompanyConfigFromXml(Repo.getCompanyConfig());
        }

        /// <summary>
        /// Fills CompanyConfig from its XML form: one element per field name (the address fields hold
        /// companyAddress1..4 elements). Nothing changes for an empty text; throws on XML that does not
        /// parse or a value that does not convert, so a corrupt cache falls back to the database.
        /// </summary>
        public void loadCompanyConfigFromXml(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return;
            XElement root = XElement.Parse(xml);
            foreach (XElement e in root.Elements())
            {
                FieldInfo f = typeof(CompanyConfig).GetField(e.Name.LocalName, BindingFlags.Public | BindingFlags.Static);
                if (f == null || f.IsLiteral || f.IsInitOnly) continue;
                if (f.FieldType == typeof(CompanyAddress))
                {
                    f.SetValue(null, new CompanyAddress
                    {
                        companyAddress1 = (string)e.Element("companyAddress1"),
                        companyAddress2 = (string)e.Element("companyAddress2"),
                        companyAddress3 = (string)e.Element("companyAddress3"),
                        companyAddress4 = (string)e.Element("companyAddress4"),
                    });
                    continue;
                }
                f.SetValue(null, configValue(e.Value, f.FieldType));
            }
        }

        /// <summary>
        /// The current CompanyConfig in the XML form loadCompanyConfigFromXml reads.
        /// </summary>
        public string getCompanyConfigXml()
        {
            var root = new XElement("CompanyConfig");
            foreach (FieldInfo f in typeof(CompanyConfig).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                object v = f.GetValue(null);
                if (f.FieldType == typeof(CompanyAddress))
                {
                    if (v is CompanyAddress a)
                        root.Add(new XElement(f.Name,
                            new XElement("companyAddress1", a.companyAddress1 ?? ""), new XElement("companyAddress2", a.companyAddress2 ?? ""),
                            new XElement("companyAddress3", a.companyAddress3 ?? ""), new XElement("companyAddress4", a.companyAddress4 ?? "")));
                    continue;
                }
                if (f.FieldType != typeof(string) && f.FieldType != typeof(bool) && f.FieldType != typeof(DateTime)
                    && !f.FieldType.IsEnum && !f.FieldType.IsPrimitive && f.FieldType != typeof(decimal)) continue;
                root.Add(new XElement(f.Name, configText(v)));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The current CompSettings in the XML form CompSettings.loadConfiguration reads (as saveCompSettings stores it):
        /// one element per setting, invariant values, booleans true/false, dates yyyy-MM-dd, lists (serial-no
        /// descriptions and widths, stock parameters) as JSON.
        /// </summary>
        public string getCompSettingsXml()
        {
            var root = new XElement("CompSettings");
            foreach (FieldInfo f in typeof(CompSettings).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                bool list = CompSettings.isListSetting(f.FieldType);
                if (!list && f.FieldType != typeof(string) && f.FieldType != typeof(bool) && f.FieldType != typeof(DateTime)
                    && !f.FieldType.IsEnum && !f.FieldType.IsPrimitive && f.FieldType != typeof(decimal)) continue;
                root.Add(new XElement(f.Name, list ? Newtonsoft.Json.JsonConvert.SerializeObject(f.GetValue(null)) : configText(f.GetValue(null))));
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The settings the login cache keeps beside the settings XML, under the keys the login's
        /// applyConfigOverlay reads back (L2..L14 series/tax/material-centre codes, M2 signature image,
        /// I28 series type, B68 transaction rights, B7 cloud sync, SPFromPPAtVchSaving).
        /// </summary>
        public Dictionary<string, object> getConfigOverlayData()
        {
            return new Dictionary<string, object>
            {
                { "L2", CompSettings.SaleVchSeriesCode },
                { "L3", CompSettings.ReceiptVchSeriesCode },
                { "L4", CompSettings.SOVchSeriesCode },
                { "L5", CompSettings.SQVchSeriesCode },
                { "L6", CompSettings.LocalSTCode },
                { "L7", CompSettings.CentralSTCode },
                { "L8", CompSettings.MCCode },
                { "L9", CompSettings.SRVchSeriesCode },
                { "L10", CompSettings.PaymentVchSeriesCode },
                { "L11", CompSettings.PurcVchSeriesCode },
                { "L12", CompSettings.PRVchSeriesCode },
                { "L13", CompSettings.LocalPTCode },
                { "L14", CompSettings.CentralPTCode },
                { "M2", CompSettings.SignatureImageLink ?? "" },
                { "I28", CompSettings.SeriesType },
                { "B68", CompSettings.EnableTransactionRights },
                { "B7", CompSettings.EnableCloudSync },
                { "SPFromPPAtVchSaving", CompSettings.ShowSPFromPPAtVchSaving },
            };
        }

        private static string configText(object value)
        {
            switch (value)
            {
                case null: return string.Empty;
                case bool b: return b ? "true" : "false";
                case DateTime d: return d == DateTime.MinValue ? string.Empty : d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case IFormattable n when !(value is System.Enum): return n.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        private static object configValue(string text, Type type)
        {
            string s = (text ?? string.Empty).Trim();
            if (type == typeof(string)) return text ?? string.Empty;
            if (type == typeof(bool))
                return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase) || s.Equals("Y", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime))
            {
                if (s.Length == 0) return DateTime.MinValue;
                return DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d)
                    ? d : DateTime.Parse(s, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum) return System.Enum.Parse(type, s);
            if (s.Length == 0) return Activator.CreateInstance(type);
            return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
        }
    }
}
