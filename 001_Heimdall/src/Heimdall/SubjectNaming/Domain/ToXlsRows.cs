using System.Data;

namespace Heimdall.SubjectNaming.Domain
{
    /// <summary>
    /// Holds an xls target; Save does nothing with either argument.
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

        }
    }
}
