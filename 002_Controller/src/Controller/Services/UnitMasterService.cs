using Controller.Interfaces;

namespace Controller.Services
{
    public class UnitMasterService
    {
        private readonly IUnitMastRepository unitMastRepository;
    }
}
