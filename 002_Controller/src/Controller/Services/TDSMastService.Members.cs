using Controller.Constants;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    public partial class TDSMastService
    {
        public TDSMastService()
            : this(ServiceRegistry.Resolve<ITDSMastRepository>())
        {
        }

        public TDSMastService(ITDSMastRepository repository)
        {
            tdsMastRepository = repository;
        }

        public TDSCatMastDTO getTDSMastByName(short tdsCatNo, string name)
        {
            var dto = tdsMastRepository.getTDSCatMastDTO(tdsCatNo, name, DateTime.MaxValue);
            // Rates kept under the zero date are those from the year start.
            if (dto != null && dto.wefDate == ConvertHelper.GetZeroDate()) dto.wefDate = CompSettings.CurFY;
            return dto;
        }
        public List<TDSCatDetDTO> loadDataFromMasterSupport(long masterCode, System.DateTime fromDate) => tdsMastRepository.loadDataFromMasterSupport(masterCode, fromDate);
    }
}
