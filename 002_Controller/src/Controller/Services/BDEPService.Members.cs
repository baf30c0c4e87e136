using CrossCutting.API.Http.Classes;

namespace Controller.Services
{
    /// <summary>
    /// Client of the BDEP web service; one shared instance.
    /// </summary>
    public partial class BDEPService
    {
        private BDEPService()
        {
            _client = new ApiClient();
        }

        public static BDEPService Instance
        {
            get
            {
                lock (s_lock)
                {
                    return s_instance ?? (s_instance = new BDEPService());
                }
            }
        }
    }
}
