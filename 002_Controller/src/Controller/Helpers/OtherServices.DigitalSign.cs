using System;
using Controller.Constants;

namespace Controller.Helpers
{
    public partial class OtherServices
    {
        /// <summary>
        /// Hands the company's digital signature (DSC) settings - certificate name, serial number, PIN and the text
        /// the certificate is searched by - to the engine, which signs the printed documents; false when the engine
        /// does not take them.
        /// </summary>
        public bool SaveDigitalSignConfig(Providers provider, string dscName, string dscSrNo, string dscPwd, string searchText)
        {
            try
            {
                return (bool)Controller.BusyObjects.BusyObj.os.SaveDigitalSignConfig((int)provider, dscName ?? "", dscSrNo ?? "",
                    dscPwd ?? "", searchText ?? "");
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
