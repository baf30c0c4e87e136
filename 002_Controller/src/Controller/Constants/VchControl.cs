namespace Controller.Constants
{
    /// <summary>
    /// Restriction type of a voucher series' master control (ControlMasterForVchDTO.RestrictionType):
    /// the voucher screens treat 2 as "all but this master and its children", anything else as "only this".
    /// </summary>
    public enum VchControl
    {
        Allow = 1,
        Disallow = 2,
    }
}
