/*
 * Groups one VchType with its list of VchSeriesDTO entries; the list starts null.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public class VchDetDTO
    {
        public int VchType { get; set; }
        public List<VchSeriesDTO> VchSeries { get; set; }
    }
}
