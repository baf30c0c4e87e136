using System.Threading.Tasks;

namespace Controller.Services
{
    public partial class SameSeriesReconcileService
    {
        /// <summary>Whether the company's cloud-sync application server is online, and its cloud-sync user id.</summary>
        public Task<(bool isOnline, long uid)> isXmppUserOnlineAsync()
            => Task.Run(() => { bool online = OtherServicesExt.IsXmppUserOnline(out long uid); return (online, uid); });

        /// <summary>True when vouchers wait to be reviewed (as OtherServicesExt.IsAnyVchToReconcile for the source).</summary>
        public Task<bool> isAnyVchToReconcileAsync(int source)
            => Task.Run(() => new OtherServicesExt().IsAnyVchToReconcile(source));
    }
}
