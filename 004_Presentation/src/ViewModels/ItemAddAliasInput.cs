/*
 * Holds input for adding aliases to an item: the item name, a master alias, three unit names, a
 * barcode flag, a select option and an alias list that starts empty.
 */
using System.Collections.Generic;

using Controller.DTOs;



namespace Presentation.ViewModels

{

    public class ItemAddAliasInput

    {

        public string ItemName { get; set; }

        public string MasterAlias { get; set; }

        public string MainUnitName { get; set; }

        public string AltUnitName { get; set; }

        public string PackingUnitName { get; set; }

        public bool EnableBarcodeReading { get; set; }

        public string SelectOptions { get; set; }

        public List<MultipleAlias> MultipleAliases { get; set; } = new List<MultipleAlias>();

    }

}
