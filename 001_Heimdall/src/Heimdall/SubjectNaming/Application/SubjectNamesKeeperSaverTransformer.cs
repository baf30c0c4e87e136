using Heimdall.SubjectNaming.Domain;
using HEIMDALL.Helpers.Logging;

namespace Heimdall.SubjectNaming.Application
{
    /// <summary>
    /// Transforms a stub name, keeps the result under its task key and hands it to the saver.
    /// </summary>
    public class SubjectNamesKeeperSaverTransformer : ITransformSubjectNames
    {
        private SubjectNamesKeeper _keeper;
        private readonly IStubNamesSaver _saver;
        private readonly ITransformSubjectNames _transformer;

        public SubjectNamesKeeperSaverTransformer(SubjectNamesKeeper keeper, IStubNamesSaver saver, ITransformSubjectNames transformer)
        {
            _keeper = keeper;
            _saver = saver;
            _transformer = transformer;
        }

        public SubjectName ForStub(SubjectName stubName)
        {
            SubjectName transformed = _transformer.ForStub(stubName);
            // A name without a task key value has nothing to be kept under.
            string taskKeyValue = transformed.TransformedName.Value;
            if (string.IsNullOrEmpty(taskKeyValue))
                Logger.Info("Subject name '" + transformed.Transformed + "' has no task key; not kept.");
            else
                _keeper.AddToCache(taskKeyValue, transformed);
            _saver.Save(transformed);
            return transformed;
        }
    }
}
