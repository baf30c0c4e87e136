using System;
using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The SearchPartyResponseDTO members the program reads and sets.
    /// </summary>
    public partial class SearchPartyResponseDTO
    {
        public List<SearchPartyResultDTO> Rows { get; set; }
        public bool ShowAll { get; set; }
    }
}
