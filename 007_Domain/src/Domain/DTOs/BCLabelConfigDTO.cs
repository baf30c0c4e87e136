using System.Collections.Generic;

namespace Domain.DTOs
{
    /// <summary>
    /// Label size for one barcode label; Controls has no initializer, so it is null until a caller
    /// assigns a list.
    /// </summary>
    public class BCLabelConfigDTO
    {
        public double LabelWidth { get; set; }
        public double LabelHeight { get; set; }
        public List<BCControlDTO> Controls { get; set; }

        // Members the screens read and write by these names.
        public double LabelHeightInches { get; set; }
        public double LabelWidthInches { get; set; }
    }
}
