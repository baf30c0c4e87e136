using System.Data;

namespace Heimdall.SubjectNaming.Infra
{
    /// <summary>
    /// Takes a flag and a row but does nothing with them.
    /// </summary>
    public class TaskKeyHandling
    {
        public void For(bool itmAllowed, DataRow row)
        {
        }
    }
}
