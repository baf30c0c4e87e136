using System;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One opening-stock row read from the parameter import sheet, held until its item's rows are
    /// complete and turned into ParamStockDetails by frmImportItemParamOpRefViewModel.
    /// </summary>
    public class ParamStockRow
    {
        public int SrNo { get; set; }
        public string Param1 { get; set; }
        public string Param2 { get; set; }
        public string Param3 { get; set; }
        public string Param4 { get; set; }
        public string Param5 { get; set; }
        public double MainQty { get; set; }
        public double AltQty { get; set; }
        public double NettAmount { get; set; }
        public double MRP { get; set; }
        public double SalePrice { get; set; }
        public string BCN { get; set; }
        public string MCName { get; set; }
        public int VchType { get; set; }
        public DateTime Date { get; set; }
    }
}
