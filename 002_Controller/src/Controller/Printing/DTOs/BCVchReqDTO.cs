/*
 * Pairs a selection flag with voucher ids. VchIds is null unless assigned.
 */
using Domain.DTOs;
using System.Collections.Generic;

namespace Controller.Printing.DTOs
{
    public partial class BCVchReqDTO
    {
        public bool OnSelect { get; set; }
        public List<int> VchIds { get; set; }
    }


}
