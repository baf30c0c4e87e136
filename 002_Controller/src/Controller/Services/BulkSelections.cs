using System;
using System.Collections.Generic;

namespace Controller.Services
{
    /// <summary>A master group chosen for a bulk master sync.</summary>
    public class BulkMasterSelection
    {
    }

    /// <summary>A voucher type/series chosen for a bulk voucher sync.</summary>
    public class BulkVoucherSelection
    {
    }

    /// <summary>Result of the bank reconciliation part of a bulk voucher sync.</summary>
    public partial class BulkBankRecoResult
    {
    }
}
