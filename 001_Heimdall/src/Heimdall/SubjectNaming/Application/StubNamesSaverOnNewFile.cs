using Heimdall.SubjectNaming.Domain;

namespace Heimdall.SubjectNaming.Application
{
    /// <summary>
    /// Saves the names of its task key, each on a new file; names of other task keys are not
    /// saved.
    /// </summary>
    public class StubNamesSaverOnNewFile : IStubNamesSaver
    {
        private string _taskKey;
        private SubjectName _saved;

        public StubNamesSaverOnNewFile(string taskKey)
        {
            _taskKey = taskKey;
        }

        public void Save(SubjectName subjectName)
        {
            if (subjectName.TransformedName.Value != _taskKey)
                return;
            new SubjectNamesToXlsFile().Save(subjectName);
            _saved = subjectName;
        }

        public SubjectName GetPrevioslySaved()
        {
            return _saved;
        }
    }
}
