/*
 * Plain data holders with no logic that carry a voucher's identity, its account and bill entries,
 * and its TDS details together with option flags.
 */
using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Presentation.ViewModels
{
    public class TDSNewRefInputDTO
    {
        /// <summary>
        /// Starts as an empty list, so callers can add entries directly without a null check.
        /// </summary>
        public List<TDSNewRefAccEntry> AccEntries { get; set; } = new List<TDSNewRefAccEntry>();
        public List<BSDetail> BsEntries { get; set; } = new List<BSDetail>();
        public short VchType { get; set; }
        public string VchNo { get; set; } = string.Empty;
        public long TmpVchCode { get; set; }
        public DateTime VchDate { get; set; }
        public bool TDSApplicable { get; set; }
        public List<TDSInfoDTO> TDSDets { get; set; } = new List<TDSInfoDTO>();
        /// <summary>
        /// Unlike the other lists, this one has no initializer, so it stays null until assigned.
        /// </summary>
        public List<GeneralDTO> PrevTDSVchsCol { get; set; }
        public bool ShowDefault { get; set; }   
        public bool ZeroAmtRefs { get; set; }
        public bool AdvanceTDS { get; set; }
    }

    public class TDSNewRefAccEntry
    {
        public double AmtMainCur { get; set; }
        public short AmountType { get; set; }
        public string AccountName { get; set; } = string.Empty;
        /// <summary>
        /// Stays null until assigned, whereas AccountName starts as an empty string.
        /// </summary>
        public AccountDTO TmpAccMast { get; set; }
    }

};
