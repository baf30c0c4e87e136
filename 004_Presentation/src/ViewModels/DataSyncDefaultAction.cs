// What a data-sync screen does by default (with the members its callers use).
namespace Presentation.ViewModels
{
    public enum DataSyncDefaultAction
    {
        None,
        Send,
        Receive,
        SendReceive,
        // the view model's names for the same actions (the view reads the ones above)
        SendAndReceive = SendReceive,
        SendToHO = Send,
        ReceiveFromHO = Receive
    }
}
