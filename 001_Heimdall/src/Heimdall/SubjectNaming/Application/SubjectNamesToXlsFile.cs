/*
 * Saver that writes a file through SubjectNamesXlsWriter on the first Save of an instance and
 * ignores every later Save on it. GetPrevioslySaved returns that first name, or a default with
 * null strings before it.
 */
using Heimdall.SubjectNaming.Domain;
using Heimdall.SubjectNaming.Infra;
using HEIMDALL.Helpers.Logging;

namespace Heimdall.SubjectNaming.Application
{
    public class SubjectNamesToXlsFile : IStubNamesSaver
    {
        private bool _saved;
        private SubjectName _subjectNames;

        public void Save(SubjectName subjectName)
        {
            if (_saved)
                return;
           
            var writer = new SubjectNamesXlsWriter();
            writer.MakeFile(subjectName);

            _saved = true;
            _subjectNames = subjectName;
        }

        public SubjectName GetPrevioslySaved()
        {
            return _subjectNames;
        }


    }
}
