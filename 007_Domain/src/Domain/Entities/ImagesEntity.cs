namespace Domain.Entities
{
    /// <summary>
    /// Full image and thumbnail are separate arrays; either may be null independently of the other.
    /// </summary>
    public class ImagesEntity
    {
        private short recordType;
        private int code;
        private byte[] imageData;
        private string imageName;
        private byte[] thumbnailData;
        private string thumbnailName;
        /// <summary>
        /// Nothing here keeps isDefault true on just one image per recordType and code.
        /// </summary>
        private bool isDefault;
        private string description;
    }
}
