/*
 * Holds one named field value for an object: the value as text and as a number, a field type, a
 * flag value and two display switches.
 */
namespace Controller.DTOs
{
    /// <summary>
    /// Field Information DTO
    /// </summary>
    public class AccRegFldDTO
    {
        private int objectOID;
        private int objectType;
        private int fieldId;
        private string fieldName;
        private string fieldValue;
        private int fieldType;
        private int flagValue;
        private double fieldNumValue;
        private bool hasDisplayInReports;
        private bool hasDisplayInReferences;
    }
}
