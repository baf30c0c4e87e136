/*
 * Holds an id, code, name and active flag, all readonly, so they are fixed once constructed.
 */
namespace Controller.Helpers
{
    public sealed class ExportMasterInfo
    {
        private readonly int _mastId;

        private readonly string _code;

        private readonly string _name;

        private readonly bool _isActive;
    }
}
