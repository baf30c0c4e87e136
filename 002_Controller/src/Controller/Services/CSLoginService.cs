using System;
using System.Collections.Generic;

namespace Controller.Services
{
    /// <summary>Client of the cloud-sync login service (CSLogin); one shared instance.</summary>
    public partial class CSLoginService
    {
        private static readonly CSLoginService instance = new CSLoginService();

        public static CSLoginService Instance => instance;
    }
}
