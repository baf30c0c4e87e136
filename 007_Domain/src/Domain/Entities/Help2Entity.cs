namespace Domain.Entities
{
    /// <summary>
    /// Only private fields and no members, so values move in and out by reflection.
    /// </summary>
    public class Help2Entity
    {
        private short recordType;
        private short masterType;
        private int code;
        /// <summary>
        /// A null reference is the default when unset.
        /// </summary>
        private string value;
    }
}
