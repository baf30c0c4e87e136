/*
 * Saver that keeps the latest name passed to Save; before any call GetPrevioslySaved returns a
 * default name whose strings are null.
 */
using Heimdall.SubjectNaming.Domain;

namespace Heimdall.SubjectNaming.Application
{
    public class SubjectNamesSaverInMemory : IStubNamesSaver
    {
        private bool _saved;
        private SubjectName _subjectName;

        public void Save(SubjectName subjectName)
        {
            _subjectName = subjectName;
            _saved = true;
        }

        public SubjectName GetPrevioslySaved()
        {
            return _subjectName;
        }
    }
}
