using System.Collections.Generic;
using System.Linq;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>The RCM nature texts in code order (the choices of the RCM reference grid), over the account master's table.</summary>
        public static List<string> getReverseChargeStringCol() => rcmNatureTexts.OrderBy(kv => kv.Key).Select(kv => kv.Value).ToList();
    }
}
