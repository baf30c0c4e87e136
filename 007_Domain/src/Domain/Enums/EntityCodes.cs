namespace Domain
{
    /// <summary>Master types the permission checks name; 19 is the TDS master (MasterPolicy.canView(19)).</summary>
    public enum ENTITY
    {
        TDSDEF = 19,
    }
}

namespace Domain.Gateway
{
    /// <summary>Outcome codes of a GWS call as the e-way bill cancel log records them.</summary>
    public enum GWSErrorCode
    {
        Success = 0,
    }
}

namespace Domain.Enums
{
    /// <summary>Account constants, imported through the alias ACC_CONSTANTS; no member is read yet.</summary>
    public static class ACCConstants
    {
    }
}
