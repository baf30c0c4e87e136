/*
 * Per-thread lookup tables for voucher import: master codes keyed by group code and name, and
 * items keyed by name.
 */
using System;
using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Helpers
{
    public static class ImportVchMasterCache
    {
        [ThreadStatic]
        private static Dictionary<(int msGrpCode, string? name),int> CachedMastCodeByName ;

        [ThreadStatic]
        private static Dictionary<string, ItemDTO> CachedItemByName ;
    }
}
