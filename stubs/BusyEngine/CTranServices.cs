// Stand-in for the legacy accounting engine's CTranServices object (ProgID BMExt.CTranServices), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.ts. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling. The e-way bill and
// e-invoice JSON are the engine's own: they fail with "The accounting engine is not available.".
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.CTranServices")]
    public class CTranServices
    {
        public DateTime GetFirstVchDate() { return DateTime.MinValue; }
        /// <summary>Receipts from the parties of a PAN in the year (sales in p5, previous-year flag in p6); no data: zero.</summary>
        public double GetTotalSaleAndRcptDependingUponPAN(object accCode, object pan, object exclVchCode, object date, ref double totalSale, ref bool isPrevYr, object flag) { totalSale = 0; isPrevYr = false; return 0; }
        /// <summary>Payments to the parties of a PAN in the year (purchases in p5, previous-year flag in p6); no data: zero.</summary>
        public double GetTotalPurcAndPymtDependingUponPAN(object accCode, object pan, object exclVchCode, object date, ref double totalPurc, ref bool isPrevYr, object flag) { totalPurc = 0; isPrevYr = false; return 0; }
        /// <summary>The engine's e-way bill JSON of a voucher for the cloud sync; the stand-in makes none: a COMException says so.</summary>
        public string GetEWayBillJSON(object vchCode, object eWayBillNo, object eWayBillDate) { throw new COMException("The accounting engine is not available."); }
        /// <summary>The engine's e-invoice JSON of a voucher for the cloud sync; the stand-in makes none: a COMException says so.</summary>
        public string GetEInvJSON(object vchCode, object irn, object ackNo, object ackDate, object p5, object p6, object eWayBillNo, object eWayBillDate, object p9)
        {
            throw new COMException("The accounting engine is not available.");
        }
    }
}
