/*
 * Plain settable data holders with no behaviour: display settings for one column, a pairing of a
 * BusyField name with an ExcelField name, and three unit-related settings for an item.
 */
using Domain;
using System.Windows;

namespace Presentation.ViewModels
{
    public class PirColumn
    {
        public PirColKind Kind { get; set; }
        public string Header  { get; set; }
        public int    Width   { get; set; }
        public int    BoxType { get; set; }
        public int    MaxChar { get; set; }
        /// <summary>
        /// Starts at 2 unless set, while the other numeric properties start at 0.
        /// </summary>
        public int    MaxDecimal { get; set; } = 2;
        public bool   ReadOnly   { get; set; }
        public bool   RightAlign { get; set; }
    }

    public class ConnectedFieldRow
    {
        public string BusyField  { get; set; }
        public string ExcelField { get; set; }
    }

    public class ItemMastUnitDetails
    {
        public short DefaultPricesAppliedOnSales { get; set; }
        public short DefaultPricesAppliedOnPurc  { get; set; }
        public bool  PackingUnitReq              { get; set; }
    }
}
