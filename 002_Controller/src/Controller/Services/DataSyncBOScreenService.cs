using System;
using System.Collections.Generic;

namespace Controller.Services
{
    public partial class DataSyncBOScreenService
    {
    }
}
