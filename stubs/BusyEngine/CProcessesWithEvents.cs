// Stand-in for the legacy accounting engine's CProcessesWithEvents object (ProgID BMExt.CProcessesWithEvents), a host program that is not
// rebuilt here. It carries only the members the program calls, late-bound through BusyObj.cPWE. It keeps no
// accounting data: each call gives back an empty or default result (no rows, false, zero, null), a
// licence/expiry question answers "expired", and nothing is computed except plain date handling. Only the bulk upload
// does the host's part plainly (EngineStore.BulkUpload); the counts of masters and vouchers are the program's (ProgramData).
using System;
using System.Runtime.InteropServices;

namespace BusyEngine.BMExt
{
    [ComVisible(true)]
    [ProgId("BMExt.CProcessesWithEvents")]
    public class CProcessesWithEvents
    {
        public object ClearAllRef(object p1, object p2, object p3) { return null; }
        public object ClearGrpRefs(object p1, object p2, object p3, object p4, object p5) { return null; }
        public object ClearMastRef(object p1, object p2, object p3, object p4, object p5) { return null; }
        public bool ExportPartyItemCode(object p1, object p2) { return false; }
        public object GenerateAutoBCN() { return null; }
        public bool ImportPartyItemCodeDatafromXML(object p1, ref string p2) { return false; }
        public object RegenerateInventoryVoucher(object p1, object p2, object p3, object p4, object p5, ref string p6, object p7, object p8) { return null; }
        public object UpdateAccVoucherItemSrNoInBillRefs(object p1, object p2, object p3) { return null; }
        public object UpdateCRMVouchers(object p1) { return null; }
        public object UpdateItemParamNettAmount() { return null; }
        public object UpdateMasterBalances(object p1) { return null; }
        public object UpdatePriceForReferences(object p1) { return null; }
        public object UpdateVoucherVATGSTSum(object p1, object p2 = null, object p3 = null, object p4 = null) { return null; }
        /// <summary>
        /// Bulk upload of the company's data to the cloud-sync data service: the request is recorded in the engine folder
        /// and the service is told the upload of uid was transferred (the stand-in holds no data to dump); false with
        /// the reason in err when the service cannot be reached.
        /// </summary>
        public bool CloudSyncBulkUpload(object uid, object serviceUrl, object uploadMode, ref string err, object fy, object bucket, object accessKey, object secretKey, object region)
        {
            return EngineStore.BulkUpload(Convert.ToString(uid), Convert.ToString(serviceUrl), Convert.ToInt32(uploadMode), Convert.ToString(fy),
                Convert.ToString(bucket), Convert.ToString(region), ref err);
        }
        public object ReIndexingDB() { return null; }
        /// <summary>How many masters and vouchers the open company holds, counted from the program's data.</summary>
        public long GetTotalMastersCount() { return ProgramData.MastersCount != null ? ProgramData.MastersCount() : 0; }
        public long GetTotalVchCount() { return ProgramData.VouchersCount != null ? ProgramData.VouchersCount() : 0; }
    }
}
