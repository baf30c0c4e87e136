/*
 * Creates a file in the application base directory, named after the row's full_task_key column
 * with an .xlsx extension, then starts a process for that path.
 */
using Heimdall.SubjectNaming.Domain;
using System;
using System.Data;
using System.IO;

namespace Heimdall.SubjectNaming.Infra
{
    /// <summary>
    /// Only a place holder
    /// </summary>
    public class WorkbookOpener : IWorkbookWriter
    {
        public void Write(DataRow row)
        {
            var anexo = AppDomain.CurrentDomain.BaseDirectory;
            // Forbidden characters in the key become "file", so a/b gives afileb.xlsx.
            var filename = It.IsValidFileName(row["full_task_key"].ToString(), "file") + ".xlsx";
            var path = It.PathTo(anexo + filename);
            File.WriteAllText(path, "Test");
            System.Diagnostics.Process.Start(path);
        }

        public string Name()
        {
            return "Hardcoded Test";
        }
    }
}
