using Controller.Interfaces;

namespace Controller.Services
{
    public class TDSMastService
    {
        private readonly ITDSMastRepository tdsMastRepository;
    }
}
