using Controller.Interfaces;
using Controller.Registry;

namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        private IMasterServiceRepository masterServiceRepository;

        private IMasterServiceRepository MasterRepo =>
            masterServiceRepository ?? (masterServiceRepository = ServiceRegistry.Resolve<IMasterServiceRepository>());

        /// <summary>
        /// True while vouchers of the type (0: of any type) wait to be reconciled.
        /// </summary>
        public bool IsAnyVchToReconcile(int vchType)
        {
            var pending = MasterRepo.loadReconcileVouchers(out _);
            return pending != null && pending.Exists(v => vchType == 0 || v.VchType == vchType);
        }
    }
}
