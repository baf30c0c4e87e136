namespace Controller.Reports.OnEnterHandlers
{
    public partial class OnEnterActionResult
    {
        /// <summary>
        /// Master type of the master a choice acts on (with MasterCode); 0 when the choice is no master action.
        /// </summary>
        public int MasterType { get; set; }
    }
}
