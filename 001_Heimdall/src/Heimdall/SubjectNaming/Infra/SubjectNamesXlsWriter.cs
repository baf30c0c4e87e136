/*
 * Writes a small text file, named from the current local time, into the application base
 * directory. The time parts are joined with dots, sanitized as a file name and given a .txt
 * extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Heimdall.SubjectNaming.Application;
using Heimdall.SubjectNaming.Domain;

namespace Heimdall.SubjectNaming.Infra
{
    public class SubjectNamesXlsWriter
    {
        public void MakeFile(SubjectName subjectName)
        {
            var now = DateTime.Now;

            var anexo = AppDomain.CurrentDomain.BaseDirectory;
            // The year is written in full, and the other parts are zero-padded to two digits, so
            // names sort by time.
            var row = ContentWriter.JoinBy(".")(new List<string>()
                {
                    now.Year.ToString(),
                    now.Month.ToString("00"),
                    now.Day.ToString("00"),
                    now.Hour.ToString("00"),
                    now.Minute.ToString("00"),
                    now.Second.ToString("00"),
                });



            var filenameFrom = It.IsValidFileName(row, "file") + ".txt";
            // The name is appended to the base directory text as is, with no separator added.
            var path = It.PathTo(anexo + filenameFrom);
            
            // WriteAllText overwrites an existing file, so two calls within the same second write
            // to the same path.
            System.IO.File.WriteAllText(path, "Test");
        }
    }

    internal static class ContentWriter
    {
        public static Func<List<string>, string> JoinBy(string separator)
        {
            return (list) =>
            {
                return String.Join(separator, list);
            };
        }
    }
}
