using System;
using System.Collections.Generic;

namespace Controller.Services
{
    public partial class ImportExcelProcessor
    {
        public class Mapping
        {
        }

        public class ImportOptions
        {
        }

        public class ImportResult
        {
        }
    }
}
