using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The HOConfigCreationDataDTO members the program reads and sets.
    /// </summary>
    public partial class HOConfigCreationDataDTO
    {
        /// <summary>The head office's material centres to create on the branch office (the Masters list).</summary>
        public List<MCMastDTO> MaterialCentres { get => Masters; set => Masters = value; }
        /// <summary>The head office's voucher series to create on the branch office (the Vouchers list).</summary>
        public List<HOVchSeriesCreateDTO> VchSeries { get => Vouchers; set => Vouchers = value; }
    }
}
