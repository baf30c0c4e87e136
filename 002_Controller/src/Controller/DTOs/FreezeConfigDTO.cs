/*
 * Describes a freeze setup: its type, a freeze date, per-voucher-type settings keyed by integer,
 * and several all-or-nothing flags.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class FreezeConfigDTO
    {
        public bool IsDefault { get; set; }
        /// <summary>
        /// Full is the enum's 0 value, so an unset FreezenType reads as Full and equally as
        /// FreezeAll.
        /// </summary>
        public FreezeType FreezenType { get; set; }
        public DateTime ToFreezeDate { get; set; }
        public int  Folio_Numbers { get; set; }
        /// <summary>
        /// This is null until assigned, and the dictionary allows one entry per int key.
        /// </summary>
        public Dictionary<int, FreezeVchConfigDTO> VchConfigFreeze { get; set; }
        public bool IsALLMasFrezen { get; set; }
        public bool IsAllTransFrezen { get; set; }
        public bool IsAllfrzen { get; set; }
        public bool ForAccountFreeze { get; set; }
        public DateTime Acc_FromDate { get; set; }
    }

    // Enum para freeze type
    public enum FreezeType
    {
        Full,
        Partial,
        Account,
        /// <summary>
        /// The names the freeze checks use for Full and Partial.
        /// </summary>
        FreezeAll = Full,
        FreezeSelected = Partial
    }
}
