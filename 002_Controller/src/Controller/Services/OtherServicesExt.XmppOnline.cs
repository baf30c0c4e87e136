using System.Threading.Tasks;
using Controller.Constants;

namespace Controller.Services
{
    public partial class OtherServicesExt
    {
        /// <summary>
        /// True when the application server of the company's cloud-sync user (CompSettings.CloudSyncUID, given back
        /// in uid) is online, as the cloud-sync login service says.
        /// </summary>
        public static bool IsXmppUserOnline(out long uid)
        {
            long.TryParse(CompSettings.CloudSyncUID, out uid);
            long id = uid;
            return id > 0 && Task.Run(() => CSLoginService.Instance.IsXmppUserOnlineAsync(id)).GetAwaiter().GetResult();
        }
    }
}
