/*
 * Workbook writer whose Write discards each row and whose Name returns a fixed label.
 */
using System.Data;

namespace Heimdall.SubjectNaming.Domain
{
    public class DoNothingWorkbookWriter : IWorkbookWriter
    {
        public string Name()
        {
            return "StubNameToXlsFile?";
        }

        public void Write(DataRow row) { }
    }
}
