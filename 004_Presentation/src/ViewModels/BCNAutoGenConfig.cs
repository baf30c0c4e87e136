using System.Collections.Generic;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Configuration DTO for BCN auto-generation structure entries.
    /// </summary>
    public class BCNAutoGenConfig
    {
        public string StructureName { get; set; }
        public List<StructComponentDetails> ComponentEntries { get; set; } = new List<StructComponentDetails>();
    }

    /// <summary>
    /// Represents a single component in a BCN auto-generation structure.
    /// </summary>
    public class StructComponentDetails
    {
        /// <summary>
        /// Each component is padded to Width using PadChar, with PadAlign selecting the side.
        /// </summary>
        public string Component { get; set; }
        public int Width { get; set; }
        public int PadAlign { get; set; }
        public string PadChar { get; set; }
    }
}
