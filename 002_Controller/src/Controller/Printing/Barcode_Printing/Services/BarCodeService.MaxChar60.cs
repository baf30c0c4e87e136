using System.Collections.Generic;
using Domain.Constants;

namespace Controller.Printing.Barcode_Printing.Services
{
    public partial class BarCodeService
    {
        /// <summary>
        /// Data fields printed as free-text lines (the voucher, item and account notes lines), which the
        /// label designer lets run to 60 characters instead of the usual 40 (FrmBCLabelConfig).
        /// </summary>
        private static readonly HashSet<int> maxChar60DataFields = new HashSet<int>
        {
            BCConstants.BC_DF_VCH_NOTES_LINE1, BCConstants.BC_DF_VCH_NOTES_LINE2, BCConstants.BC_DF_VCH_NOTES_LINE3,
            BCConstants.BC_DF_VCH_NOTES_LINE4, BCConstants.BC_DF_VCH_NOTES_LINE5, BCConstants.BC_DF_VCH_NOTES_LINE6,
            BCConstants.BC_DF_VCH_NOTES_LINE7, BCConstants.BC_DF_VCH_NOTES_LINE8, BCConstants.BC_DF_VCH_NOTES_LINE9,
            BCConstants.BC_DF_VCH_NOTES_LINE10,
            BCConstants.BC_DF_ITEM_NOTES_LINE1, BCConstants.BC_DF_ITEM_NOTES_LINE2, BCConstants.BC_DF_ITEM_NOTES_LINE3,
            BCConstants.BC_DF_ITEM_NOTES_LINE4, BCConstants.BC_DF_ITEM_NOTES_LINE5, BCConstants.BC_DF_ITEM_NOTES_LINE6,
            BCConstants.BC_DF_ITEM_NOTES_LINE7, BCConstants.BC_DF_ITEM_NOTES_LINE8, BCConstants.BC_DF_ITEM_NOTES_LINE9,
            BCConstants.BC_DF_ITEM_NOTES_LINE10,
            BCConstants.BC_DF_ACC_NOTES_LINE1, BCConstants.BC_DF_ACC_NOTES_LINE2, BCConstants.BC_DF_ACC_NOTES_LINE3,
            BCConstants.BC_DF_ACC_NOTES_LINE4, BCConstants.BC_DF_ACC_NOTES_LINE5, BCConstants.BC_DF_ACC_NOTES_LINE6,
            BCConstants.BC_DF_ACC_NOTES_LINE7, BCConstants.BC_DF_ACC_NOTES_LINE8, BCConstants.BC_DF_ACC_NOTES_LINE9,
            BCConstants.BC_DF_ACC_NOTES_LINE10,
        };

        public static bool isDataFieldMaxchar60(int dataField) => maxChar60DataFields.Contains(dataField);
    }
}
