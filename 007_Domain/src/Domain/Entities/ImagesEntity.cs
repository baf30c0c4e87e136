/*
 * Holds one stored image and its thumbnail, each as a byte array with a name, plus a default flag,
 * a description, and the RecordType and Code it is filed under. Arrays pass through the properties
 * by reference, so changing an array after assigning it changes what the entity holds.
 */
namespace Domain.Entities
{
    public class ImagesEntity
    {
        private short recordType;
        private int code;
        private byte[] imageData;
        private string imageName;
        private byte[] thumbnailData;
        private string thumbnailName;
        private bool isDefault;
        private string description;

        // Public properties over the fields above, for EF and the repositories.
        public short RecordType { get => recordType; set => recordType = value; }
        public int Code { get => code; set => code = value; }
        public byte[] ImageData { get => imageData; set => imageData = value; }
        public string ImageName { get => imageName; set => imageName = value; }
        public byte[] ThumbnailData { get => thumbnailData; set => thumbnailData = value; }
        public string ThumbnailName { get => thumbnailName; set => thumbnailName = value; }
        public bool IsDefault { get => isDefault; set => isDefault = value; }
        public string Description { get => description; set => description = value; }
    }
}
