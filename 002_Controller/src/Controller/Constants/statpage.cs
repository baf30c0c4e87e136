namespace Controller.Constants
{
    /// <summary>
    /// Approval status filter of the report options (RepOptionsDTO.ApprovalStatus): all = no filter, the value a
    /// report gets when authorisation is off (RepOptionsViewModel).
    /// </summary>
    public enum statpage
    {
        all = 0
    }
}
