using Controller.Interfaces;
using Controller.Services;

namespace Controller.Helpers
{
    public class GSTFunc
    {
        /// <summary>
        /// Both dependencies are null until set.
        /// </summary>
        private GWSService _gwsService;

        private IGSTRepository _gstRepository;
    }
}
