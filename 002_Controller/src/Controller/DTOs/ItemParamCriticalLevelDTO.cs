namespace Controller.DTOs
{
    /// <summary>
    /// One row of an item's parameter-wise critical levels (FrmItemParameterCriticalLevels): the
    /// parameter values and the minimum, reorder and maximum quantities for them.
    /// </summary>
    public class ItemParamCriticalLevelDTO
    {
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public double MinimumLevelQty { get; set; }
        public double ReorderLevelQty { get; set; }
        public double MaximumLevelQty { get; set; }
    }
}
