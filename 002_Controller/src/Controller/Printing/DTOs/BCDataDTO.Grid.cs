using System.Collections.Generic;
using Controller.DTOs;

namespace Controller.Printing.DTOs
{
    /// <summary>The names the barcode grid and print screens read a label row by.</summary>
    public partial class BCDataDTO
    {
        /// <summary>Number of labels to print for the row.</summary>
        public int barcodeQty { get; set; }
        public List<BatchReference> BatchRefCol { get => BatchReferences; set => BatchReferences = value; }
        public List<ItemSerialNoDataDTO> SrNoRefCol { get => CartoonRangeSerialNos; set => CartoonRangeSerialNos = value; }
        public List<ParamStockDetails> ParamRefCol { get => ParamStockDetails; set => ParamStockDetails = value; }
    }

    /// <summary>Which items of the vouchers to print labels for: all of them, or the item codes listed.</summary>
    public partial class BCVchReqDTO
    {
        public bool allItems { get; set; }
        public List<int> itemCodes { get; set; } = new List<int>();
    }
}
