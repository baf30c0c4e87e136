/*
 * Series configuration service whose caches are static dictionaries shared by every instance. They
 * hold vch, grid and POS configs and voucher numbering by key, plus maps linking series codes,
 * parent series, config codes and vch types. Because the caches are static, an entry added by one
 * instance is visible to all. Dictionary does not support concurrent writers, so cross-thread
 * access has to be serialized, for which the static cacheLock object is available.
 */
using System.Collections.Generic;
using CrossCutting;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class VchSeriesConfigService
    {
        /// <summary>
        /// Pairs a grid config with an IsLoaded flag, so an entry can record a completed load even
        /// when GridConfig is null.
        /// </summary>
        private sealed class GridConfigCacheEntry
        {
            public POSGridConfigDTO GridConfig;

            public bool IsLoaded;
        }

        private readonly IVchSeriesConfigRepository vchSeriesConfigRepository;

        private readonly IMasterServiceRepository masterServiceRepository;

        private readonly VoucherNumberingService voucherNumberingService;

        private readonly VchConfigService vchConfigService;

        private readonly MasterService masterService;

        private static readonly object cacheLock;

        private static readonly Dictionary<long, VchConfigDTO> vchConfigCache;

        private static readonly Dictionary<long, GridConfigCacheEntry> gridConfigCache;

        private static readonly Dictionary<long, POSVchConfigDTO> posVchConfigCache;

        /// <summary>
        /// Keyed by int, unlike the long-keyed series caches beside it.
        /// </summary>
        private static readonly Dictionary<int, VoucherNumberingDTO> voucherNumberingCache;

        private static readonly Dictionary<long, long> seriesCodeMap;

        private static readonly Dictionary<long, long> seriesParentMap;

        private static readonly Dictionary<long, long> seriesConfigCodeMap;

        /// <summary>
        /// Maps an int vch type to a long series value.
        /// </summary>
        private static readonly Dictionary<int, long> vchTypeSeriesMap;

        private const int DefaultSeriesType = 1;
    }
}
