using System.Collections.Generic;
using Heimdall;
using Controller.DTOs;

namespace Controller.Reports.ReportClass
{
    /// <summary>
    /// Screen report over the column layout fixed by the col constants.
    /// </summary>
    public class CSR_IMS : IScreenReport
    {
        /// <summary>
        /// Amounts are shown to 2 decimal places.
        /// </summary>
        const int amountDecimals = 2;
        const int maxLevels = 15;
        const long redColor = 255L;
        const long orangeColor = 33023L;
        /// <summary>
        /// The action codes are single letters. A stored code outside these four matches none of
        /// them.
        /// </summary>
        const string actionAccepted = "A";
        const string actionPending = "P";
        const string actionRejected = "R";
        const string actionNone = "N";
        /// <summary>
        /// Column indexes start at 1 and run to 8 with no gaps; they must stay in step with the
        /// field layout.
        /// </summary>
        const int colSupplier = 1;
        const int colGstin = 2;
        const int colDocNo = 3;
        const int colDocDate = 4;
        const int colTaxable = 5;
        const int colTax = 6;
        const int colAction = 7;
        const int colRemarks = 8;
        RepOptionsDTO repOptions;
        int repMode;
        List<SRFieldInfoDTO> fieldInfos;
        bool showDetails;
        bool showSummary;
        int acceptedCount;
        int rejectedCount;
		/// <summary>
		/// totals and subTotals hold running figures for each amount column.
		/// </summary>
		double[] totals;
		double[] subTotals;
		string filterText;

	}
}
