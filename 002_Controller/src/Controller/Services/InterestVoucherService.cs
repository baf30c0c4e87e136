using System;
using System.Collections.Generic;

namespace Controller.Services
{
    public partial class InterestVoucherService
    {
        /// <summary>What to do when a voucher for the party already exists.</summary>
        public enum DuplicateChoice { Overwrite, OverwriteAll, Skip, SkipAll }
    }
}
