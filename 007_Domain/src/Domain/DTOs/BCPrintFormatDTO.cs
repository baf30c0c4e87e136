namespace Domain.DTOs
{
    public class BCPrintFormatDTO
    {
        /// <summary>
        /// Both nested configs are created eagerly, so a new format never carries a null paper or
        /// label config.
        /// </summary>
        public BCPaperConfigDTO PaperConfig { get; set; } = new BCPaperConfigDTO();
        public BCLabelConfigDTO LabelConfig { get; set; } = new BCLabelConfigDTO();
        public string DataSetName { get; set; } = string.Empty;
        /// <summary>
        /// UseDataRows and FormVersion start false and zero; FormVersion also comes back in the
        /// response object.
        /// </summary>
        public bool UseDataRows { get; set; } = false;
        public int FormVersion { get; set; } = 0;

        // The format's name, and whether no format is stored under it.
        public string FormatName { get; set; }
        public bool FormatNotConfigured { get; set; }
    }
}
