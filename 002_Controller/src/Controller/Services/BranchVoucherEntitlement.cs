/*
 * Keeps per-instance state: a long for child branches with a flag for whether it is set up, a set
 * of blocked child ids, and blocked sibling ids for each voucher type.
 */
using System.Collections.Generic;
using Controller.Helpers;
using Domain.Constants;
using Domain.Entities;
using Domain.Helpers;

namespace Controller.Services
{
    public sealed partial class BranchVoucherEntitlement
    {
        private long childBranches;
        private bool initializedChild;
        private HashSet<long> blockedChild = new HashSet<long>();
        private Dictionary<int, HashSet<long>> blockedSiblingsByVchType = new Dictionary<int, HashSet<long>>();
    }
}
