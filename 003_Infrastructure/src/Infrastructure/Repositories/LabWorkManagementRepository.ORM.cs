/*
 * Writes method reference rows through db: insert adds a new entity, while update and delete first
 * look the row up by MethodKey and throw RecordNotFoundException when no row matches. These
 * methods only change the MethodReference set on db; no save call is made here.
 */
using System.Linq;
using Infrastructure.Interfaces;
using EntityRepository.Model;
using EntityRepository.Extensions;
using EntityRepository.Exceptions;
using EntityRepository.Utilities;
using Domain.Models;

namespace Infrastructure.Repositories;

internal partial class LabWorkManagementRepository
{
    public void InsertDataOfMethodReference(MethodReference record)
    {
        // The record is added as given; no key or audit fields are set in this method.
        this.db.MethodReference.Add(record);
    }

    public void UpdateDataForMethodReference(MethodReferenceInformationUpdateModel record)
    {
        var r0 = from a0 in this.db.MethodReference
                 where a0.MethodKey == record.MethodKey
                 select a0;
        // FirstOrDefault takes the first row with this MethodKey, or null when there is none,
        // which leads to the not-found branch.
        var r1 = r0.FirstOrDefault();
        if (r1 != null)
        {
            r1.Cardio = record.Cardio;
            r1.Chem = record.Chem;
            r1.CodedMethodName = record.CodedMethodName;
            r1.Edta = record.Edta;
            r1.EpbOrder = record.EpbOrder;
            r1.EpbReport = record.EpbReport;
            r1.FourTubeFreeze = record.FourTubeFreeze;
            r1.Hem = record.Hem;
            r1.HemResult = record.HemResult;
            r1.MethodName = record.MethodName;
            r1.NcceReport = record.NcceReport;
            r1.SodiumHeparin = record.SodiumHeparin;
            r1.Svs = record.Svs;
            r1.TwoTubeFreeze = record.TwoTubeFreeze;
            r1.Urine = record.Urine;
            r1.UrineSDIResult = record.UrineSDIResult;
            // The audit fields come from Context, the current user key and performing time, not
            // from the request model.
            r1.UpdatedByUserFk = Context.UserKey;
            r1.UpdatedAt = Context.PerformingDateTime;
        }
        else
        {
            throw new RecordNotFoundException(ExceptionMessageType.RecordNotFound.ConvertToString(), typeof(MethodReference).FullName);
        }
    }

    public void DeleteDataForMethodReference(MethodReferenceDeletedModel record)
    {
        var r0 = from a0 in this.db.MethodReference
                 where a0.MethodKey == record.MethodKey
                 select a0;
        var r2 = r0.FirstOrDefault();
        if (r2 != null)
        {
            // Only the first matching row is removed.
            this.db.MethodReference.Remove(r2);
        }
        else
        {
            throw new RecordNotFoundException(ExceptionMessageType.RecordNotFound.ConvertToString(), typeof(MethodReference).FullName);
        }
    }
}
