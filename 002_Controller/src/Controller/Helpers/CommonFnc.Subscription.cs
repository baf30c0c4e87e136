using System;

namespace Controller.Helpers
{
    public static partial class CommonFnc
    {
        /// <summary>
        /// The mobile-app subscription state the cloud-sync screens show beside the UID: the engine's licence
        /// service (BLS) state of the company; a BLS the engine cannot report counts as expired.
        /// </summary>
        public static string GetSubscriptionMsgStr()
        {
            bool expired;
            try
            {
                expired = (bool)Controller.BusyObjects.BusyObj.comp.BLSExpired;
            }
            catch (Exception)
            {
                expired = true;
            }
            return expired ? "Subscription Expired" : "Subscription Active";
        }
    }
}
