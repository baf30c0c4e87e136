/*
 * Holds one voucher type's freeze settings: a scope flag, a partial mode, a date and a list of
 * series entries that is null until assigned.
 */
using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class FreezeVchConfigDTO
    {
        public int VchTypeId { set; get; }
        public bool IsFreezSrcoped { set; get; }
        public PartialFreezeMode FreezeMode { set; get; }
        public DateTime ToFreezeDate { set; get; }
        public List<SeriesWiseFrzeDTO> VchSrciesWiseToFreze { set; get; }
    }
}
