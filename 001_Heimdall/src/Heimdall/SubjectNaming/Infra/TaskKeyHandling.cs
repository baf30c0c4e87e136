using System.Data;
using Heimdall.SubjectNaming.Domain;

namespace Heimdall.SubjectNaming.Infra
{
    /// <summary>
    /// When the flag allows it, saves the row through the stub xls file with the writer factory.
    /// </summary>
    public class TaskKeyHandling
    {
        public void For(bool itmAllowed, DataRow row)
        {
            if (!itmAllowed)
                return;
            new ToXlsRows(new StubNameToXlsFile(row["full_task_key"].ToString())).Save(row, new WorkbookWriterFactory());
        }
    }
}
