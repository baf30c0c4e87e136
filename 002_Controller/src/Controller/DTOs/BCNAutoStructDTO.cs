/*
 * Names a structure and holds its ordered list of BCNStructComponentDTO components.
 */
#region

using System.Collections.Generic;

#endregion

namespace Controller.DTOs
{
    public partial class BCNAutoStructDTO
    {
        private string _structName;
        private List<BCNStructComponentDTO> _structComponents;
    }
}
