namespace Controller.DTOs
{
    public partial class VchSeriesIDDTO
    {
        /// <summary>Name of the master the row stands for (the GST accounts list of the series group screen).</summary>
        public string tmpMasterName { get; set; }
    }
}
