/*
 * Contract for saving a data row with a workbook writer factory.
 */
using System.Data;

namespace Heimdall.SubjectNaming.Domain
{
    public interface ICanSaveToXlsFile
    {
        void Save(DataRow row, CanBeWrittenToXls poweredbyMethod);
    }
}
