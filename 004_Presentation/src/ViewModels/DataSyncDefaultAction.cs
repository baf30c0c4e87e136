// What a data-sync screen does by default (written for the build from the members its callers use).
namespace Presentation.ViewModels
{
    public enum DataSyncDefaultAction
    {
        None,
        Send,
        Receive,
        SendReceive,
        SendAndReceive,
        SendToHO,
        ReceiveFromHO
    }
}
