/*
 * Pairs an int-keyed dictionary of PendingVchItem with two strings. Items is null until assigned
 * rather than an empty dictionary, so a lookup on an unset instance throws.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// Business statements and pending items.
    /// </summary>
    public class PendingVchItemResult
    {
        public Dictionary<int, PendingVchItem> Items { get; set; }
        public string BizStatementsSelectedProducts { get; set; }
        public string BizStatementsAllProducts { get; set; }
    }
}
