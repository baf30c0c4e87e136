/*
 * Per-item serial-number print layout tied to an item, a vch and a srNo. It holds overall layout
 * integers and on/off switches, then a width and show flag for each column.
 */
namespace Domain.DTOs
{
    public partial class ItemSerialNoPrintDetDTO
    {
        private int itemCode;
        private int vchCode;
        private int srNo;
        /// <summary>
        /// Overall layout: number of columns, column width, separator type, a maximum count of
        /// serial numbers and font size.
        /// </summary>
        private int printColumns;
        private int columnWidth;
        private int separatorType;
        private int maxSerialNos;
        private int fontSize;
        /// <summary>
        /// Global switches for what gets printed and how serial numbers are joined or grouped.
        /// </summary>
        private bool printSerialNos;
        private bool printHeader;
        private bool printBorder;
        private bool printInSameLine;
        private bool printCommaSeparated;
        private bool printItemWise;
        private bool printTotalQty;
        private bool printCaption;
        /// <summary>
        /// From here each column is a width integer paired with a show flag: serial number, mfg
        /// date, exp date, warranty, MRP and ten params.
        /// </summary>
        private int serialNoWidth;
        private bool showSerialNo;
        private int mfgDateWidth;
        private bool showMfgDate;
        /// <summary>
        /// Only the mfg date has a long-format switch; exp date has none.
        /// </summary>
        private bool mfgDateFormatLong;
        private int expDateWidth;
        private bool showExpDate;
        private int warrantyWidth;
        private bool showWarranty;
        private int mrpWidth;
        private bool showMrp;
        /// <summary>
        /// param1 to param10 all follow the same width-then-show pattern.
        /// </summary>
        private int param1Width;
        private bool showParam1;
        private int param2Width;
        private bool showParam2;
        private int param3Width;
        private bool showParam3;
        private int param4Width;
        private bool showParam4;
        private int param5Width;
        private bool showParam5;
        private int param6Width;
        private bool showParam6;
        private int param7Width;
        private bool showParam7;
        private int param8Width;
        private bool showParam8;
        private int param9Width;
        private bool showParam9;
        private int param10Width;
        private bool showParam10;
    }
}
