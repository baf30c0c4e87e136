using System.Collections.Generic;
using System.Reflection;
using Controller.Constants;
using Newtonsoft.Json;

namespace Controller.Services
{
    public partial class CompanyService
    {
        /// <summary>
        /// The current company's settings (every public static field of CompSettings) as one JSON
        /// object: the payload CreateCompany queues for cloud sync after a company is saved.
        /// </summary>
        public static string GetStateJSON()
        {
            var state = new SortedDictionary<string, object>();
            foreach (var f in typeof(CompSettings).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (f.IsLiteral) continue;
                var v = f.GetValue(null);
                if (v == null || v is string || v.GetType().IsPrimitive || v is decimal || v is System.DateTime)
                    state[f.Name] = v;
            }
            return JsonConvert.SerializeObject(state);
        }
    }
}
