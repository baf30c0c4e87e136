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

        public static void Save(object screen, int repId, string formatName = null)
        {
            var values = fieldsOf(screen).ToDictionary(p => p.Name, p => (string)p.GetValue(screen));
            if (formatName == null) new PrintingService().savePageSetup(repId, values);
            else new PrintingService().savePageSetup(repId, formatName, values);
        }
    }
}
