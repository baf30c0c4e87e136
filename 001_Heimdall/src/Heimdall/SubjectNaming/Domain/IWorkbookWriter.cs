/*
 * Contract for a named writer that takes data rows one at a time.
 */
using System.Data;

namespace Heimdall.SubjectNaming.Domain
{
    public interface IWorkbookWriter
    {
        string Name();

        void Write(DataRow row);
    }
}
