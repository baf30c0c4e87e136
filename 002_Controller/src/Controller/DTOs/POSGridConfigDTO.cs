/*
 * Holds the layout settings for a POS entry grid as plain auto-properties with no logic of their
 * own. Sizes, widths and gaps are doubles, row and column positions and counts are ints, and
 * header captions are strings. POSVchConfigDTO holds one instance through its Grid property.
 * Values are stored exactly as given, with no range checks, so nothing here ensures that widths
 * are positive or that column numbers fall inside ColCount. The class is partial, so other
 * declarations of POSGridConfigDTO in the same namespace and assembly can add members to it.
 */
namespace Controller.DTOs
{
    public partial class POSGridConfigDTO
    {
        /// <summary>
        /// Heights, widths and gaps from here down are doubles, so fractional layout units such as
        /// 22.5 are kept without rounding. An unset value reads as 0.
        /// </summary>
        public double RowHeight { get; set; }
        public double SINofRw { get; set; }
        public double FontSize { get; set; }
        public double BoxcellHeight { get; set; }
        public double BoxBottomHeight { get; set; }
        public double OnlySINHt { get; set; }
        public double DaldetraSecColWidth { get; set; }
        public double DaldetraThirdColWidth { get; set; }
        public double RowHg { get; set; }
        public double RightGap { get; set; }
        public double HeadRowHg { get; set; }
        public double ColGap { get; set; }
        public double VerticalColGap { get; set; }
        public double SerialNoColWidth { get; set; }
        public double ByteColWidth { get; set; }
        public double BufferAheadRows { get; set; }
        public double ItemNameColWidth { get; set; }
        public double BrandColWidth { get; set; }
        public double LocColWidth { get; set; }
        public double AltSerialColWidth { get; set; }
        public double AltQtyColWidth { get; set; }
        public double RateColWidth { get; set; }
        public double DiscountColWidth { get; set; }
        public double GrossColWidth { get; set; }
        public double CostPriceColWidth { get; set; }
        public double TaxableColWidth { get; set; }
        public double VATAmtColWidth { get; set; }
        public double VATPerColWidth { get; set; }
        public double VATExAmtColWidth { get; set; }
        public double SalesPriceColWidth { get; set; }
        public double PackColWidth { get; set; }
        public double QtyColWidth { get; set; }
        public double StickerColWidth { get; set; }
        /// <summary>
        /// From here the settings are whole numbers: counts such as ColCount, HeadRowCount and
        /// FrozenColCount, and column or row numbers such as QtyCol and RateColNo. The class does
        /// not say whether numbering starts at 0 or 1.
        /// </summary>
        public int NofR { get; set; }
        public int VisibleRows { get; set; }
        public int LastVisibleRow { get; set; }
        public int ColCountForItems { get; set; }
        public int FirstDataRow { get; set; }
        public int RowsPerPage { get; set; }
        public int FirstDataRowThirdCol { get; set; }
        public int BarcodeColNo { get; set; }
        public int ColCount { get; set; }
        public int HeadRowCount { get; set; }
        public int FrozenColCount { get; set; }
        /// <summary>
        /// This is the only bool among the int settings, and it is false when the DTO is created
        /// without setting it.
        /// </summary>
        public bool DebitCreditFirstColumnIsSelectable { get; set; }
        public int FirstDataRowAlter { get; set; }
        public int AltSerialInitStRow { get; set; }
        public int AltSerialGap { get; set; }
        public int MaxColNoForMoveBtwCols { get; set; }
        public int AltSerialInitStVRow { get; set; }
        public int muxLeftPos { get; set; }
        public int SecColNoForItemName { get; set; }
        public int QtyCol { get; set; }
        public int SalesPriceCol { get; set; }
        public int ColNoForAltQty { get; set; }
        public int CursorColForPacks { get; set; }
        public int CursorColForQty { get; set; }
        public int StickerCol { get; set; }
        public int InvDiscountColNo { get; set; }
        public int RateColNo { get; set; }
        /// <summary>
        /// Header captions start as null, not as empty strings. A caller that reads Length or calls
        /// a method on an unset caption gets a NullReferenceException.
        /// </summary>
        public string ItemColHeadText { get; set; }
        public string BrandColHeadText { get; set; }
        public string LocColHeadText { get; set; }
        public string AltSerialColHeadText { get; set; }
        public string AltQtyColHeadText { get; set; }
        public string RateColHeadText { get; set; }
        public string DiscountColHeadText { get; set; }
        public string GrossColHeadText { get; set; }
        public string CostPriceColHeadText { get; set; }
        public string TaxableColHeadText { get; set; }
        public string VATAmtColHeadText { get; set; }
        public string VATPerColHeadText { get; set; }
        public string VATExAmtColHeadText { get; set; }
        public string VATExAmtPerColHeadText { get; set; }
        public string SalesPriceColHeadText { get; set; }
        public string PackColHeadText { get; set; }
        public string VATExPersColHeadText { get; set; }
        public string PackColText { get; set; }
        public string DebitCreditText { get; set; }
        public string VATExperColHeadText { get; set; }
        public string InvoiceDisColHeadText { get; set; }
        public string ByteTagText { get; set; }
        public string QtyColHeadText { get; set; }
        public string StickerColHeadText { get; set; }
        public string SerialNoColHeadText { get; set; }
        /// <summary>
        /// This member is stored as a double next to the layout sizes and reads 0 when unset.
        /// </summary>
        public double GridGreenRowMinExpiryColor { get; set; }
        /// <summary>
        /// Although it is declared after the captions, this is another int column number like
        /// RateColNo, and it defaults to 0.
        /// </summary>
        public int DescreteOfferColNo { get; set; }
    }
}
