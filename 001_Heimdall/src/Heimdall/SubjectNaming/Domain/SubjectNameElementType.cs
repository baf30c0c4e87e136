/*
 * Kinds of subject name elements; Undefined, being zero, is the default.
 */
namespace Heimdall.SubjectNaming.Domain
{
    public enum SubjectNameElementType
    {
        Undefined,
        Counter,
        DateOfGeneration,
        Environment,
        Task,
        TaskKeyValue,
        Project
    }
}
