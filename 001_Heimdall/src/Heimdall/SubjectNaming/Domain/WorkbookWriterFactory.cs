/*
 * Writer factory that ignores the requested type and always returns a new DoNothingWorkbookWriter.
 */
using Heimdall.SubjectNaming.Domain;
using Heimdall.SubjectNaming.Infra;
using System;

namespace Heimdall.SubjectNaming.Domain
{
    public class WorkbookWriterFactory : CanBeWrittenToXls
    {
        public IWorkbookWriter For(Type type) 
            => new DoNothingWorkbookWriter();
    }
}
