/*
 * Maps a string key to a list of ExistingVchSummaryDTO entries, with an int counter beside it.
 */
using System.Collections.Generic;

namespace Controller.Helpers
{
    public sealed class ExistingVchIndex
    {
        private readonly Dictionary<string, List<Controller.DTOs.ExistingVchSummaryDTO>> _idx;

        private int _serial;
    }
}
