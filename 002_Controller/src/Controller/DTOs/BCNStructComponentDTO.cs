/*
 * Describes one structure component: its type, attribute type and value, and an apply-from int.
 */
#region


#endregion

namespace Controller.DTOs
{
    public partial class BCNStructComponentDTO
    {
        private int _type;
        private int _attributeType;
        private string _attributeValue;
        private int _applyFrom;
    }
}
