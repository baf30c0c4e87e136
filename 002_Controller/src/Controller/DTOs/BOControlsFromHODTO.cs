/*
 * Groups two lists of BOControlDTO entries with three flags for unused masters, a DB action and
 * reindexing.
 */
#region

using System.Collections.Generic;

#endregion

namespace Controller.DTOs
{
    public class BOControlsFromHODTO
    {
        private List<BOControlDTO> _hObasedOnTransDateAndMasters;
        private List<BOControlDTO> _fileID;
        private bool _unusedMastrs;
        private bool _isDBActionRequired;
        private bool _isReindexingRequired;
    }
}
