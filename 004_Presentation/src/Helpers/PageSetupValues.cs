using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.Printing.Services;

namespace Presentation.Helpers
{
    /// <summary>
    /// The text values of a page settings screen (every settable text property of its view model), kept as
    /// the report's page setup through PrintingService and read back when the screen opens; with a format
    /// name, as that format's page setup.
    /// </summary>
    public static class PageSetupValues
    {
        private static IEnumerable<PropertyInfo> fieldsOf(object screen)
            => screen.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetIndexParameters().Length == 0);

        public static void Load(object screen, int repId, string formatName = null)
        {
            var saved = formatName == null ? new PrintingService().loadPageSetup(repId) : new PrintingService().loadPageSetup(repId, formatName);
            foreach (var p in fieldsOf(screen))
                if (saved.TryGetValue(p.Name, out string value)) p.SetValue(screen, value);
        }

        /// <summary>The screen's values replace its own keys only: the page settings and the printer settings of a
        /// format share its page setup.</summary>
        public static void Save(object screen, int repId, string formatName = null)
        {
            var service = new PrintingService();
            var values = formatName == null ? service.loadPageSetup(repId) : service.loadPageSetup(repId, formatName);
            foreach (var p in fieldsOf(screen)) values[p.Name] = (string)p.GetValue(screen);
            if (formatName == null) service.savePageSetup(repId, values);
            else service.savePageSetup(repId, formatName, values);
        }
    }
}
