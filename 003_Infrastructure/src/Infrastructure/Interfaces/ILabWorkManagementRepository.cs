/*
 * Declares data access for method reference records: queryable read-model projections over all
 * rows or over one key, plus insert, update and delete of rows.
 */
using System.Linq;
using Domain.Interfaces;
using Domain.Models;
using EntityRepository.Interfaces;

namespace Infrastructure.Interfaces;

public interface ILabWorkManagementRepository : IInfrastructure, IJetEntityRepository
{
    IQueryable<MethodReferenceInformationReadModel> MethodReferenceRead();
    IQueryable<MethodReferenceInformationReadModel> MethodReferenceReadById(long request);
    void InsertDataOfMethodReference(MethodReference record);
    void UpdateDataForMethodReference(MethodReferenceInformationUpdateModel record);
    void DeleteDataForMethodReference(MethodReferenceDeletedModel record);
}
