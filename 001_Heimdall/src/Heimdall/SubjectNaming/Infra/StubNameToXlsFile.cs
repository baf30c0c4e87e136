/*
 * Xls target that stores a task key at construction. On Save it only requests a workbook writer
 * for its own type from the factory.
 */
using Heimdall.SubjectNaming.Domain;
using System.Data;

namespace Heimdall.SubjectNaming.Infra
{
    public class StubNameToXlsFile : ICanSaveToXlsFile
    {
        private readonly string _defaultFor;

        public StubNameToXlsFile(string defaultFor)
        {
            _defaultFor = defaultFor;
        }

        public void Save(DataRow row, CanBeWrittenToXls nameForXlsFileWriter)
        {
            var writing = nameForXlsFileWriter.For(typeof(StubNameToXlsFile));
        }
    }
}
