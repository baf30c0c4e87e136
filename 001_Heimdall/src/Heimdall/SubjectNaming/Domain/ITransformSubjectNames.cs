/*
 * Contract that maps a stub subject name to its transformed form.
 */
namespace Heimdall.SubjectNaming.Domain
{
    public interface ITransformSubjectNames
    {
        SubjectName ForStub(SubjectName stubName);
    }
}
