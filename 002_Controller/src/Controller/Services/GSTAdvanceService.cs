using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    /// <summary>
    /// GST/VAT advance references of parties; goes to the GST advance repository (the one given,
    /// else the one registered in ServiceRegistry).
    /// </summary>
    public partial class GSTAdvanceService
    {
        private readonly IGSTAdvanceRepository gstAdvanceRepository;

        public GSTAdvanceService(IGSTAdvanceRepository repository)
        {
            gstAdvanceRepository = repository
                ?? (ServiceRegistry.IsRegistered<IGSTAdvanceRepository>() ? ServiceRegistry.Resolve<IGSTAdvanceRepository>() : null);
        }
    }
}
