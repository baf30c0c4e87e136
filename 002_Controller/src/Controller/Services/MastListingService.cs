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

        /// <summary>
        /// One page of a master list and the number of masters matching in all (the screens read the
        /// rows as Item1, each with its name in C1).
        /// </summary>
        public Tuple<List<ItemGrpLedBrowseDTO>, int> getMastListPaged(int mastType, int page, int pageSize, string searchText = null, string nameStartsWith = null, int? categoryFilter = null, List<int> mastTypes = null, string orderBy = "Name", bool asc = true, long? ps_SelectedAcc = null)
        {
            var rows = new List<ItemGrpLedBrowseDTO>();
            foreach (Master1Entity m in Repo.getMastListPaged(mastType, page, pageSize, searchText, nameStartsWith, categoryFilter, mastTypes, orderBy, asc, ps_SelectedAcc))
                rows.Add(new ItemGrpLedBrowseDTO { Code = m.Code, L1 = m.Code, Name = m.Name, C1 = m.Name });
            int total = Repo.getAllMatchingCodes(mastType, searchText, nameStartsWith, categoryFilter, mastTypes, ps_SelectedAcc).Count;
            return Tuple.Create(rows, total);
        }
        public List<int> getAllMatchingCodes(int maValuesType, string searchTerm = null, string sortColumn = null,int? type = null, List<int> accCodes = null, long? s_SelectedAcc = null) => Repo.getAllMatchingCodes(maValuesType, searchTerm, sortColumn, type, accCodes, s_SelectedAcc);
        public Master1Entity getMaster1ByCode(int code) => Repo.getMaster1ByCode(code);
        public (long acHDCode, string taxCatCode, int taxType) GetAccTaxCatCodeAndHSNCode(long code,DateTime fromDt, DateTime toDt) => Repo.GetAccTaxCatCodeAndHSNCode(code, fromDt, toDt);
    }
}
