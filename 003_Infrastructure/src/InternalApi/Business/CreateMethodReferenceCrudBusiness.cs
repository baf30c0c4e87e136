/*
 * Carries out method reference operations by delegating to LabWorkManagementRepository. The search
 * builds an EntityFilter over the read-model projection from the fields set in the request, then
 * sorts by MethodKey and pages the result through SearchCatalog. Create maps the request into a
 * new MethodReference entity for insertion. Update and delete pass the request straight to the
 * repository, which throws RecordNotFoundException for an unknown key. The by-key read returns the
 * first matching read model or null.
 */
using System;
using System.Linq;
using Domain.Interfaces;
using Domain.Helpers;
using Domain.Models;
using Domain.Helpers.Content;
using Infrastructure.Repositories;
using Infrastructure.Interfaces;
using Utilities.Exceptions;
using Utilities.Extensions;
using EntityRepository.Clients;
using EntityRepository.Exceptions;
using EntityRepository.Extensions;
using EntityRepository.Filters.Content;
using EntityRepository.Model;
using EntityRepository.Utilities;

namespace InternalApi.Business;

internal partial class CreateMethodReferenceCrudBusiness : ICreateMethodReferenceCrudBusiness
{
    public Response ReadBySearch(MethodReferenceSearchRequest request)
    {
        var projection = this.LabWorkManagementRepository.MethodReferenceRead();
        // The filter always starts with ActiveStatus; since the projection sets it true on every
        // row, a request with ActiveStatus false returns no rows.
        EntityFilter filter = new EntityFilter(new Filter("ActiveStatus", FilterOperatorType.Equal, request.ActiveStatus));
        if (request.MethodKey.HasValue)
        {
            filter = filter.And(new Filter("MethodKey", FilterOperatorType.Equal, request.MethodKey));
        }

        // Flag filters are added only when the request value is true, so false and null both leave
        // that column unfiltered and a search cannot select rows where a flag is false.
        if (request.Cardio == true)
        {
            filter = filter.And(new Filter("Cardio", FilterOperatorType.Equal, request.Cardio));
        }

        if (request.Chem == true)
        {
            filter = filter.And(new Filter("Chem", FilterOperatorType.Equal, request.Chem));
        }

        // Text fields are matched by equality whenever they are not null, so an empty string still
        // adds a filter.
        if (request.CodedMethodName != null)
        {
            filter = filter.And(new Filter("CodedMethodName", FilterOperatorType.Equal, request.CodedMethodName));
        }

        if (request.Edta == true)
        {
            filter = filter.And(new Filter("Edta", FilterOperatorType.Equal, request.Edta));
        }

        if (request.EpbOrder == true)
        {
            filter = filter.And(new Filter("EpbOrder", FilterOperatorType.Equal, request.EpbOrder));
        }

        if (request.EpbReport == true)
        {
            filter = filter.And(new Filter("EpbReport", FilterOperatorType.Equal, request.EpbReport));
        }

        if (request.FourTubeFreeze == true)
        {
            filter = filter.And(new Filter("FourTubeFreeze", FilterOperatorType.Equal, request.FourTubeFreeze));
        }

        if (request.Hem == true)
        {
            filter = filter.And(new Filter("Hem", FilterOperatorType.Equal, request.Hem));
        }

        if (request.HemResult == true)
        {
            filter = filter.And(new Filter("HemResult", FilterOperatorType.Equal, request.HemResult));
        }

        if (request.MethodName != null)
        {
            filter = filter.And(new Filter("MethodName", FilterOperatorType.Equal, request.MethodName));
        }

        if (request.NcceReport == true)
        {
            filter = filter.And(new Filter("NcceReport", FilterOperatorType.Equal, request.NcceReport));
        }

        if (request.SodiumHeparin == true)
        {
            filter = filter.And(new Filter("SodiumHeparin", FilterOperatorType.Equal, request.SodiumHeparin));
        }

        if (request.Svs == true)
        {
            filter = filter.And(new Filter("Svs", FilterOperatorType.Equal, request.Svs));
        }

        if (request.TwoTubeFreeze == true)
        {
            filter = filter.And(new Filter("TwoTubeFreeze", FilterOperatorType.Equal, request.TwoTubeFreeze));
        }

        if (request.Urine == true)
        {
            filter = filter.And(new Filter("Urine", FilterOperatorType.Equal, request.Urine));
        }

        if (request.UrineSDIResult == true)
        {
            filter = filter.And(new Filter("UrineSDIResult", FilterOperatorType.Equal, request.UrineSDIResult));
        }

        // Only a null FilterType is accepted; any other value throws ApplicationException before
        // the query runs.
        switch (request.FilterType)
        {
            case null :
              break;
            default:
                throw new ApplicationException();
        }

        Sorting sort = new Sorting(nameof(MethodReferenceInformationReadModel.MethodKey), SortingDirectionType.Asc);
        // Skip defaults to 0 and Take to 10, so a request with neither set returns the first 10
        // rows in MethodKey order; Skip 20 with Take 5 returns rows 21 to 25.
        Paging page = new Paging(10000, request.Skip ?? 0, request.Take ?? 10);
        var result = projection.SearchCatalog(filter, page, sort);
        return result;
    }

    public void Create(MethodReferenceInformationCreateModel request)
    {
        // Each flag passes through Convert.ToBoolean, so a null flag in the request is stored as
        // false.
        EntityRepositoryModel<MethodReference> r0 = new EntityRepositoryModel<MethodReference>
        {
            Context = Context,
            Value = new MethodReference
            {
                Cardio = Convert.ToBoolean(request.Cardio),
                Chem = Convert.ToBoolean(request.Chem),
                CodedMethodName = request.CodedMethodName,
                Edta = Convert.ToBoolean(request.Edta),
                EpbOrder = Convert.ToBoolean(request.EpbOrder),
                EpbReport = Convert.ToBoolean(request.EpbReport),
                FourTubeFreeze = Convert.ToBoolean(request.FourTubeFreeze),
                Hem = Convert.ToBoolean(request.Hem),
                HemResult = Convert.ToBoolean(request.HemResult),
                MethodName = request.MethodName,
                NcceReport = Convert.ToBoolean(request.NcceReport),
                SodiumHeparin = Convert.ToBoolean(request.SodiumHeparin),
                Svs = Convert.ToBoolean(request.Svs),
                TwoTubeFreeze = Convert.ToBoolean(request.TwoTubeFreeze),
                Urine = Convert.ToBoolean(request.Urine),
                UrineSDIResult = Convert.ToBoolean(request.UrineSDIResult)
            },
            ForceInsert = true
        };
        this.LabWorkManagementRepository.InsertDataOfMethodReference(r0.Value);
        
    }

    public void Update(MethodReferenceInformationUpdateModel request)
    {
        // An unknown MethodKey makes the repository throw RecordNotFoundException, which
        // propagates to the caller.
        this.LabWorkManagementRepository.UpdateDataForMethodReference(request);
        
    }

    public Response DeletedMethodReference(MethodReferenceDeletedModel request)
    {
        LabWorkManagementRepository.DeleteDataForMethodReference(request);
        // The DeletedResponse is returned only after the repository has found and removed the row;
        // a missing key throws instead.
        return new DeletedResponse();
    }

    public MethodReferenceInformationReadModel IdBasedAPICallForPopulateData(long request)
    {
        var r1 = this.LabWorkManagementRepository.MethodReferenceReadById(request);
        // Returns null when no row has the given key.
        var r2 = r1.FirstOrDefault();
        return r2;
    }
}
