/*
 * Builds the read queries for method reference records, projecting each MethodReference row into
 * MethodReferenceInformationReadModel with the same field values. Both methods return an
 * IQueryable that has not yet run. Callers can add filtering, sorting and paging before it
 * executes, as the search and by-key reads in CreateMethodReferenceCrudBusiness do.
 */
using System.Linq;
using Infrastructure;
using Infrastructure.Interfaces;
using Domain.Interfaces;
using EntityRepository.Exceptions;
using EntityRepository.Interfaces;
using EntityRepository.Model;
using Domain.Models;

namespace Infrastructure.Repositories;

internal partial class LabWorkManagementRepository : ILabWorkManagementRepository
{
    public IQueryable<MethodReferenceInformationReadModel> MethodReferenceRead()
    {
        // Every projected row gets ActiveStatus set to true, so a filter on ActiveStatus equal to
        // true keeps every row and one equal to false keeps none.
        var r0 = from m in this.db.MethodReference
                 select new MethodReferenceInformationReadModel
                 {
                     MethodKey = m.MethodKey,
                     Cardio = m.Cardio,
                     Chem = m.Chem,
                     CodedMethodName = m.CodedMethodName,
                     Edta = m.Edta,
                     EpbOrder = m.EpbOrder,
                     EpbReport = m.EpbReport,
                     FourTubeFreeze = m.FourTubeFreeze,
                     Hem = m.Hem,
                     HemResult = m.HemResult,
                     MethodName = m.MethodName,
                     NcceReport = m.NcceReport,
                     SodiumHeparin = m.SodiumHeparin,
                     Svs = m.Svs,
                     TwoTubeFreeze = m.TwoTubeFreeze,
                     Urine = m.Urine,
                     UrineSDIResult = m.UrineSDIResult,
                     ActiveStatus = true
                 };
        return r0;
    }

    public IQueryable<MethodReferenceInformationReadModel> MethodReferenceReadById(long request)
    {
        // Filtering on MethodKey before the projection keeps only rows with that key; an unknown
        // key gives an empty query rather than an exception.
        var r1 = from m in this.db.MethodReference
                 where m.MethodKey == request
                 select new MethodReferenceInformationReadModel
                 {
                     MethodKey = m.MethodKey,
                     Cardio = m.Cardio,
                     Chem = m.Chem,
                     CodedMethodName = m.CodedMethodName,
                     Edta = m.Edta,
                     EpbOrder = m.EpbOrder,
                     EpbReport = m.EpbReport,
                     FourTubeFreeze = m.FourTubeFreeze,
                     Hem = m.Hem,
                     HemResult = m.HemResult,
                     MethodName = m.MethodName,
                     NcceReport = m.NcceReport,
                     SodiumHeparin = m.SodiumHeparin,
                     Svs = m.Svs,
                     TwoTubeFreeze = m.TwoTubeFreeze,
                     Urine = m.Urine,
                     UrineSDIResult = m.UrineSDIResult,
                     ActiveStatus = true
                 };
        // The query is not run here; it runs when the caller enumerates it, for example with
        // FirstOrDefault.
        return r1;
    }
}
