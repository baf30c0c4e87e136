using Heimdall.SubjectNaming.Domain;

namespace Heimdall.SubjectNaming.Application
{
    /// <summary>
    /// Only stores a transformer and a keeper, with no behaviour of its own.
    /// </summary>
    public class SubjectNamesDatabaseReducer
    {
        private ITransformSubjectNames _subjectNames;
        private SubjectNamesKeeper _namesKeeper;

        public SubjectNamesDatabaseReducer(ITransformSubjectNames subjectNames, SubjectNamesKeeper namesKeeper)
        {
            _subjectNames = subjectNames;
            _namesKeeper = namesKeeper;
        }
    }
}
