/*
 * Groups a parameter name with a restricted value held as text and as a double.
 */
namespace Controller.Constants
{
    public class ParamRestrictedValue
    {
        private string paramName;
        private string restrictedValue;
        private double numericValue;
    }
}
