namespace Controller.OCR
{
    public partial class OcrMasterMappingDataDTO
    {
        /// <summary>True when the pass holds a master still to be mapped or created.</summary>
        public bool HasAny => MissingMasters != null && MissingMasters.Count > 0;
    }
}
