/*
 * An immutable pair of field name and value, both set once by the constructor.
 */
namespace Controller.Reports
{
    public class DaoFieldProxy
    {
        private readonly string name;
        private readonly object value;

        public DaoFieldProxy(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public string Name { get { return name; } }
        public object Value { get { return value; } }
    }
}
