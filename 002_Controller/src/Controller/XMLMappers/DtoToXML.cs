using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Controller.DTOs;

namespace Controller.XMLMappers
{
    /// <summary>
    /// Writes DTOs as XML for the legacy engine.
    /// </summary>
    public static class DtoToXML
    {
        /// <summary>
        /// The report options as one RepOptions element with a child element per set option
        /// (null options are left out; lists become one Item child per entry; dates are written
        /// yyyy-MM-dd, numbers in invariant form, booleans true/false).
        /// </summary>
        public static string ConvertRepOptionsDtoToXml(RepOptionsDTO repOpt)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, Indent = false };
            using (var sw = new StringWriter(CultureInfo.InvariantCulture))
            {
                using (XmlWriter w = XmlWriter.Create(sw, settings))
                {
                    w.WriteStartElement("RepOptions");
                    if (repOpt != null)
                    {
                        foreach (PropertyInfo p in typeof(RepOptionsDTO).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                        {
                            if (!p.CanRead || p.GetIndexParameters().Length > 0) continue;
                            object value = p.GetValue(repOpt);
                            if (value == null) continue;
                            w.WriteStartElement(p.Name);
                            if (value is string s)
                                w.WriteString(s);
                            else if (value is IEnumerable list)
                            {
                                foreach (object item in list)
                                    w.WriteElementString("Item", toText(item));
                            }
                            else
                                w.WriteString(toText(value));
                            w.WriteEndElement();
                        }
                    }
                    w.WriteEndElement();
                }
                return sw.ToString();
            }
        }

        private static string toText(object value)
        {
            if (value == null) return string.Empty;
            if (value is DateTime d) return d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (value is bool b) return b ? "true" : "false";
            if (value is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }
    }
}
