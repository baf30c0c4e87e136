using Domain.Enums;
using Domain.Enums.Constants;

namespace Controller.Reports.OnEnterHandlers.Handlers
{
    public class QueryMasterOnEnterHandler : DefaultOnEnterHandler
    {
        /// <summary>
        /// Choose between modifying the standard form and the extended form.
        /// </summary>
        private const int MODIFY_STD = 1;
        private const int MODIFY_EXT = 2;
    }
}
