/*
 * Per-thread master lookup state: two name-keyed DSMastDTO caches and a party days count, each
 * thread starting from null maps and zero.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;

using Controller.DTOs;
using CrossCutting; 

namespace Controller.Helpers
{
    public static partial class MasterHelper
    {
        [ThreadStatic] private static Dictionary<string, DSMastDTO>? CachedDSMastByName;
        [ThreadStatic] private static Dictionary<string, DSMastDTO>? CachedPRTypeMastByName;
        [ThreadStatic] private static int _partyDaysCount;
    }
}
