namespace Controller.Reports
{
    /// <summary>
    /// A read-only pair of a field name and a value, both fixed when the object is constructed.
    /// </summary>
    public class DaoFieldProxy
    {
        private readonly string name;
        private readonly object value;
    }
}
