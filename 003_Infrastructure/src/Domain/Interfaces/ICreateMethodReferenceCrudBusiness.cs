/*
 * Declares the business operations on method reference records: a paged search, create, update,
 * delete, and reading one record by its key.
 */
using Domain.Interfaces;
using Domain.Models;

namespace Domain.Interfaces;

public interface ICreateMethodReferenceCrudBusiness
{
    public Response ReadBySearch(MethodReferenceSearchRequest request);
    public void Create(MethodReferenceInformationCreateModel request);
    public void Update(MethodReferenceInformationUpdateModel request);
    public Response DeletedMethodReference(MethodReferenceDeletedModel request);
    public MethodReferenceInformationReadModel IdBasedAPICallForPopulateData(long request);
}
