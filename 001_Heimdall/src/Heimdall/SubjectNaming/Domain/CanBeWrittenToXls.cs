/*
 * Factory contract that gives a workbook writer for a requesting type.
 */
using Heimdall.SubjectNaming.Domain;
using Heimdall.SubjectNaming.Infra;
using System;

namespace Heimdall.SubjectNaming.Domain
{
    public interface CanBeWrittenToXls
    {
        IWorkbookWriter For(Type type);
    }
}
