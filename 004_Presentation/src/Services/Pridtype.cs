namespace Presentation.Services
{
    /// <summary>
    /// Master screen kinds as frmModifyMaster picks them (values as its comments give them).
    /// </summary>
    public enum Pridtype
    {
        frmMasterMLS = 3,
        frmMasterGRP = 4,
        frmMasterLDG = 5,
        frmMasterKGS = 12,
    }
}
