/*
 * Contract for storing a subject name and returning one stored earlier.
 */
namespace Heimdall.SubjectNaming.Domain
{
    public interface IStubNamesSaver
    {
        void Save(SubjectName subjectName);

        SubjectName GetPrevioslySaved();
    }
}
