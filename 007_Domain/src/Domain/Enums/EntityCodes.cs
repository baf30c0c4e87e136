namespace Domain
{
    /// <summary>Master types the permission checks name; 22 is the TDS master (MasterFormHelper opens frmTDSMast for it).</summary>
    public enum ENTITY
    {
        TDSDEF = 22,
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
