using System.Collections.Generic;

namespace Presentation.ViewModels
{
    // Intermediary parsing layer between the menu-rights JSON and the ViewModel.
    // The JSON is parsed into this class and then converted into a MenuItemViewModel.
    // This keeps the ViewModel focused on UI-related properties, 
    // while still having access to all the data from the JSON when we load it.  
    public class MenuJsonItem
    {
        // display text for the menu node
        public string Title { get; set; }

        // Raw node-code string from JSON.
        public string NodeCode { get; set; }

        // Whether this node is initially checked (selected/permission granted).
        public bool Checked { get; set; }

        // Child nodes of sub-menu items.  Null or empty list means a leaf node.
        public List<MenuJsonItem> Children { get; set; }

        // Numeric entity type associated with this node ("entitytype" in JSON).
        public object entityType { get; set; }

        // Integer record type of this node ("recordType" in JSON).
        // When the JSON omits the field, the node gets EntityType.Account.
        public object recordType { get; set; }
    }
}
