using System.Data;

namespace Heimdall.SubjectNaming.Domain
{
    /// <summary>
    /// Hands each row to its xls target together with the writer factory.
    /// </summary>
    public class ToXlsRows
    {
        private ICanSaveToXlsFile _xlsFile;

        public ToXlsRows(ICanSaveToXlsFile xlsFile)
        {
            _xlsFile = xlsFile;
        }

        public void Save(DataRow row, CanBeWrittenToXls nameForXlsFileWriter)
        {
            _xlsFile.Save(row, nameForXlsFileWriter);
        }
    }
}
