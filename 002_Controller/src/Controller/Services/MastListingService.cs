using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;
using System.Collections.Generic;
using System;

namespace Controller.Services
{
    /// <summary>
    /// MastListingService for the screens: each member goes to the IMastListingRepository registered in ServiceRegistry
    /// (looked up on first use, so a screen can create the service before a company is open).
    /// </summary>
    public partial class MastListingService
    {
        private IMastListingRepository repository;

        public MastListingService()
        {
        }

        public MastListingService(IMastListingRepository repository)
        {
            this.repository = repository;
        }

        private IMastListingRepository Repo => repository ?? (repository = ServiceRegistry.Resolve<IMastListingRepository>());

        public List<Master1Entity> getMastListPaged(int maValuesType, int offset,int limit,string searchTerm = null, string sortColumn = null, int? type = null,List<int> accCodes = null,string s_CodeOrderBy = "Name",bool countSingleDigitCode = true, long? ps_SelectedAcc = null) => Repo.getMastListPaged(maValuesType, offset, limit, searchTerm, sortColumn, type, accCodes, s_CodeOrderBy, countSingleDigitCode, ps_SelectedAcc);
        public List<int> getAllMatchingCodes(int maValuesType, string searchTerm = null, string sortColumn = null,int? type = null, List<int> accCodes = null, long? s_SelectedAcc = null) => Repo.getAllMatchingCodes(maValuesType, searchTerm, sortColumn, type, accCodes, s_SelectedAcc);
        public Master1Entity getMaster1ByCode(int code) => Repo.getMaster1ByCode(code);
        public (long acHDCode, string taxCatCode, int taxType) GetAccTaxCatCodeAndHSNCode(long code,DateTime fromDt, DateTime toDt) => Repo.GetAccTaxCatCodeAndHSNCode(code, fromDt, toDt);
    }
}
