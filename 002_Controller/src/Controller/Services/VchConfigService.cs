/*
 * Vch config service over the series-config repository, with a fixed count of four config
 * sections.
 */
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class VchConfigService
    {
        private readonly IVchSeriesConfigRepository vchSeriesConfigRepository;

        private const int ConfigSectionCount = 4;
    }
}
