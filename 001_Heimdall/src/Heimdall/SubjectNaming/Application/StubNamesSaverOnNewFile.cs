using Heimdall.SubjectNaming.Domain;

namespace Heimdall.SubjectNaming.Application
{
    /// <summary>
    /// Stores a task key and offers no other member.
    /// </summary>
    public class StubNamesSaverOnNewFile
    {
        private string _taskKey;

        public StubNamesSaverOnNewFile(string taskKey)
        {
            _taskKey = taskKey;
        }
    }
}
