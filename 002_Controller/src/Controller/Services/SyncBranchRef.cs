/*
 * Value type pairing a branch Code with its Name; assignment copies both fields.
 */
namespace Controller.Services
{
    public struct SyncBranchRef
    {
        public int Code;

        public string Name;
    }
}
