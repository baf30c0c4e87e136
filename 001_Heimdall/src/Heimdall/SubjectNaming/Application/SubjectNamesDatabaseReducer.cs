using Heimdall.SubjectNaming.Domain;
using System.Collections.Generic;

namespace Heimdall.SubjectNaming.Application
{
    /// <summary>
    /// Runs a set of stub names through the transformer and returns the keeper that holds them.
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

        public SubjectNamesKeeper Reduce(IEnumerable<SubjectName> stubNames)
        {
            foreach (var stubName in stubNames)
                _subjectNames.ForStub(stubName);
            return _namesKeeper;
        }
    }
}
